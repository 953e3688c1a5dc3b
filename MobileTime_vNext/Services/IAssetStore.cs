/*
 * Declares asynchronous asset calls that take a PWDToken: list asset types, list the assets of one
 * type, and move an asset to a location, customer and job, reporting a bool.
 */
using MobileTime_vNext.Models;
using System.Collections.Generic;

namespace MobileTime_vNext.Services
{
    public interface IAssetStore
    {
        System.Threading.Tasks.Task<System.Collections.Generic.List<AssetType>> ReturnAssetTypes(string PWDToken);
        System.Threading.Tasks.Task<System.Collections.Generic.List<Asset>> ReturnAssets(string PWDToken, string AssetType);
        System.Threading.Tasks.Task<bool> UpdateAssetLocation(string PWDToken, long ID, long CustomerID, string Location, long JobID);
    }
}
