/*
 * Describes one claim. It holds its issuer, original issuer, subject, type, value and value type
 * as strings, plus a Properties value of any type. Each property simply stores into and returns
 * its own field, so nothing here checks, parses or converts a value.
 */
using System;

namespace MobileTime_vNext.Models
{
    public class UserClaim
    {
        string _issuer;
        public string Issuer
        {
            get
            {
                return _issuer;
            }
            set
            {
                _issuer = value;
            }
        }
        string _originalIssuer;
        public string OriginalIssuer
        {
            get
            {
                return _originalIssuer;
            }
            set
            {
                _originalIssuer = value;
            }
        }
        /// <summary>
        /// Properties is typed object, so callers must cast or inspect it before use. It can hold
        /// any value, including null.
        /// </summary>
        object _properties;
        public object Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }
        string _subject;
        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }
        string _type;
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        /// <summary>
        /// Value stays a string whatever ValueType names; no conversion to that type happens here.
        /// </summary>
        string _value;
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        string _valueType;
        public string ValueType
        {
            get
            {
                return _valueType;
            }
            set
            {
                _valueType = value;
            }
        }
    }
}
