/*
 * Carries one drive's caption, file system, volume name and sizes as plain settable values with no
 * change notification, so a bound view shows whatever was set before binding.
 */
namespace QDUUI.ViewModel.NG
{
	public class cDriveInfoDetails
	{
		private string caption;

		private string fileSystem;

		/// <summary>
		/// Held as a long so sizes above the int limit of about 2.1 billion fit without overflow.
		/// </summary>
		private long totalSize;

		private long freeSpace;

		private string volumeName;

		public string Caption
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
			}
		}

		public string File_System
		{
			get
			{
				return this.fileSystem;
			}
			set
			{
				this.fileSystem = value;
			}
		}

		public long Total_Size
		{
			get
			{
				return this.totalSize;
			}
			set
			{
				this.totalSize = value;
			}
		}

		public long Free_Space
		{
			get
			{
				return this.freeSpace;
			}
			set
			{
				this.freeSpace = value;
			}
		}

		public string Volume_Name
		{
			get
			{
				return this.volumeName;
			}
			set
			{
				this.volumeName = value;
			}
		}
	}
}
