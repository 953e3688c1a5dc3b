/*
 * Carries a reply with an integer success value, a message and a list of Contact results. Each
 * property reads and writes its own field with no checks, so results may be null.
 */
using System.Collections.Generic;

namespace MobileTime_vNext.Models
{
    public class Response
    {
        /// <summary>
        /// Any int is stored; nothing limits success to set values.
        /// </summary>
        int _success;
        public int success
        {
            get
            {
                return _success;
            }
            set
            {
                _success = value;
            }
        }
        string _message;
        public string message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
        List<Contact> _results;
        public List<Contact> results
        {
            get
            {
                return _results;
            }
            set
            {
                _results = value;
            }
        }
    }
}
