/*
 * Holds one driver's class GUID, name, status and device instance identifier, plus a problem flag,
 * for display through a window model. Only the flag raises change notification, so views refresh
 * on its changes but not on edits to the string properties.
 */
namespace QDUUI.ViewModel.NG
{
	public class DriverErrorDetails : cBaseWindowModel
	{
		private string classGuid;

		private string driverName;

		private string status;

		private string deviceInstanceId;

		private bool _ProblemDetectedCount;

		public string strClassGuid
		{
			get
			{
				return this.classGuid;
			}
			set
			{
				this.classGuid = value;
			}
		}

		public string DriverName
		{
			get
			{
				return this.driverName;
			}
			set
			{
				this.driverName = value;
			}
		}

		public string Status
		{
			get
			{
				return this.status;
			}
			set
			{
				this.status = value;
			}
		}

		public string DeviceInstanceId
		{
			get
			{
				return this.deviceInstanceId;
			}
			set
			{
				this.deviceInstanceId = value;
			}
		}

		public bool ProblemDetectedCount
		{
			get
			{
				return this._ProblemDetectedCount;
			}
			set
			{
				this._ProblemDetectedCount = value;
				// The flag is stored first, so listeners that read the property on notification
				// see the new value; the string must match the property name for bindings to
				// react.
				this.OnPropertyChanged("ProblemDetectedCount");
			}
		}
	}
}
