/*
 * Holds one displayed scan result: an identifier, an icon string, the scan phase and the detected
 * item. Each of the three string setters stores the new value first and then raises a change
 * notification through the inherited OnPropertyChanged, so a bound view reads the updated field.
 * The identifier changes without a notification.
 */
using System;

namespace QDUUI.Model.UC
{
	public class cDisplayResult : QDUUI.ViewModel.cBaseWindowModel
    {
		private Guid _sGuid;

		private string _Icon;

		private string _ScanPhase;

		private string _DetectedItem;

		public Guid sGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _sGuid;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// No notification is raised here, so a view bound to sGuid keeps showing the value
				// it first read.
				_sGuid = value;
			}
		}

		public string Icon
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _Icon;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_Icon = value;
				// The name passed must match the property name exactly, or listeners watching
				// "Icon" are not told of the change.
				this.OnPropertyChanged("Icon");
			}
		}

		public string ScanPhase
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _ScanPhase;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_ScanPhase = value;
				this.OnPropertyChanged("ScanPhase");
			}
		}

		public string DetectedItem
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _DetectedItem;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_DetectedItem = value;
				this.OnPropertyChanged("DetectedItem");
			}
		}

		/// <summary>
		/// Creates an empty result: the three strings start as null and sGuid holds its default
		/// until set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public cDisplayResult()
		{
		}
	}
}
