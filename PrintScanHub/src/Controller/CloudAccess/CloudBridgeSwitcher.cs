/*
 * Picks the cloud bridge implementation once per instance. IsLeiaValid reads the OEM
 * access-service setting on first use and caches the answer. CloudBridgeAccess then lazily creates
 * LeiaAccess when that setting equals 1 and CSBAccess otherwise, and it returns that same object
 * on every later call.
 */
using System.Net.Sockets;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using PrintScanHub.OEM;

namespace PrintScanHub.Controller.CloudAccess
{
	class CloudBridgeSwitcher
	{
		private bool _isLeiaValid;
		private bool IsLeiaValidChecked = false;
		public bool IsLeiaValid
		{
			get
			{
				if (!IsLeiaValidChecked)
				{
					if (OEMString.APP_SETTINGS_VALUE_ACCESSSERVICE_CSH == 1)
					{
						_isLeiaValid = true;
					}

					IsLeiaValidChecked = true;
				}

				return _isLeiaValid;
			}
			private set { _isLeiaValid = value; }
		}

		private ICloudBridgeAccess _cloudBridgeAccess;
		public ICloudBridgeAccess CloudBridgeAccess
		{
			get
			{
				if (_cloudBridgeAccess == null)
				{
					if (IsLeiaValid)
					{
						_cloudBridgeAccess = new LeiaAccess();
					}
					else
					{
						_cloudBridgeAccess = new CSBAccess();
					}
				}

				return _cloudBridgeAccess;
			}

			private set
			{
				this._cloudBridgeAccess = value;
			}

		}
	}
}
