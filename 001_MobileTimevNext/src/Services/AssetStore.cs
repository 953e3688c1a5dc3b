using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using Newtonsoft.Json;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Asset data access; every call returns fixed data without using the token or filters.
    /// </summary>
    public class AssetStore : BaseViewModel, IAssetStore
    {
        private string Logger = "AssetStore";

        /// <summary>
        /// Always an empty list, whatever the token or asset type.
        /// </summary>
        public async Task<List<Asset>> ReturnAssets(string PWDToken, string AssetType = null)
        {
        #region DatabaseMock
        List<Asset> Assets = new List<Asset>();
        #endregion
        return Assets;
        }

        public async Task<List<AssetType>> ReturnAssetTypes(string PWDToken)
        {
           #region DatabaseMock
            List<AssetType> AssetTypes = new List<AssetType>();
        #endregion
        return AssetTypes;
        }

        /// <summary>
        /// Zero or null arguments mean not set; the result is always true.
        /// </summary>
        public async Task<bool> UpdateAssetLocation(string PWDToken,long ID=0 ,long CustomerID =0, string Location= null ,long JobID = 0)
        {
            #region MockDatabase
            return true;
            #endregion
        }
    }


}
