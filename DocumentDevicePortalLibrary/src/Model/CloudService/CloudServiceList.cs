/*
 * Holds process-wide sort settings for a cloud service list as static properties, plus a simple
 * pair of access and refresh tokens. Setters go through SetProperty, which writes only when the
 * value differs.
 */
using DocumentDevicePortalLibrary.Common;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    public class CloudServiceListSortOrder
    {
        /// <summary>
        /// Static fields, so every caller shares one sort state; the defaults are the name column
        /// and ascending order.
        /// </summary>
        private static SORT_TYPE typeColumn = SORT_TYPE.NAME;
        private static ListSortDirection oderBy = ListSortDirection.Ascending;
        private static ListSortDirection typeOrder = ListSortDirection.Ascending;

        public static SORT_TYPE TypeColumn
        {
            get
            {
                return typeColumn;
            }
            set
            {
                SetProperty(ref typeColumn, value);
            }
        }

        public static ListSortDirection OderBy
        {
            get
            {
                return oderBy;
            }
            set
            {
                SetProperty(ref oderBy, value);
            }
        }

        public static ListSortDirection TypeOrder
        {
            get
            {
                return typeOrder;
            }
            set
            {
                SetProperty(ref typeOrder, value);
            }
        }

        /// <summary>
        /// Compares with object.Equals so that value types and nulls both work. Returns false
        /// without writing when the values are equal, and true after assigning. No change
        /// notification is raised.
        /// </summary>
        protected static bool SetProperty<T>(ref T storage, T value, string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            return true;
        }
    }

    /// <summary>
    /// Plain holder; both tokens can still be set after construction.
    /// </summary>
    public class CloudTokenInfo
    {
        public CloudTokenInfo(string accessToken, string refreshToken)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }
        public string AccessToken
        {
            get; set;
        }

        public string RefreshToken
        {
            get; set;
        }
    }
}
