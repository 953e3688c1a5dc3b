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

    }
}
