using System;
using System.Data;

namespace MobileTime_vNext.Models
{
    /*
     Class to store data related to a vehicle
    */
    public class Vehicle
    {
        /// <summary>
        /// Vehicle record chosen when logging a task.
        /// </summary>
        int _ID;
        [SQLite.PrimaryKey]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
        string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }
        /// <summary>
        /// Whole units only; the clock service takes it as a string.
        /// </summary>
        int _Odometer;
        public int Odometer
        {
            get
            {
                return _Odometer;
            }
            set
            {
                _Odometer = value;
            }
        }
        /// <summary>
        /// Marks the vehicle as used for personal rather than work purposes.
        /// </summary>
        bool _personalUseFlag;
        public bool PersonalUseFlag
        {
            get
            {
                return _personalUseFlag;
            }
            set
            {
                _personalUseFlag = value;
            }
        }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Status { get; set; }
        public string User { get; set; }
        /// <summary>
        /// When the vehicle was last used; DateTime.MinValue when never.
        /// </summary>
        public DateTime LastUsed { get; set; }

        /// <summary>
        /// Takes the row's columns that name a member of the vehicle (VehicleName is its Description).
        /// </summary>
        public void ParseDataRow(DataRow row) => CommonUtilities.ParseDataRow(row, this, "VehicleName", "Description");
    }
}
