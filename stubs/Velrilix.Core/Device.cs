// Stand-in for Velrilix.Core.Device (the maker's Velrilix.Core library, not available here): what the device reports
// about itself. Native.LocaleIdentifier is the machine's culture as a native locale id ("en_US").
using System.Globalization;

namespace Velrilix.Core
{
	public class Device
	{
		public class NativeInfo
		{
			public string LocaleIdentifier
			{
				get { return CultureInfo.CurrentCulture.Name.Replace('-', '_'); }
			}
		}

		private readonly NativeInfo native = new NativeInfo();

		public NativeInfo Native
		{
			get { return native; }
		}
	}
}
