/*
 * Holds a value of any type under a key fixed at construction; the value can be replaced later,
 * the key cannot.
 */
using System;

namespace PrintScanHub.Controller.DataObject
{
    public class PropertyItem
    {
        #region Variables

        private string key;

        #endregion

        #region Constructor

        public PropertyItem(string key)
        {
            this.key = key;
        }

        #endregion

        #region Properties

        public string Key { get { return this.key; } }
        public Object Value { get; set; }

        #endregion
    }
}
