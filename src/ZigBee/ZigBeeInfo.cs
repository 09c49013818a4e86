namespace ZigBeeOp.ZigBee
{
	/// <summary>
	/// One node found by a search; addresses are hex text. DeviceType is "C" (coordinator), "R"
	/// (router) or "E" (end device).
	/// </summary>
	public class ZigBeeInfo
	{
		public string MY = string.Empty;
		public string SH = string.Empty;
		public string SL = string.Empty;
		public string NI = string.Empty;
		public string ParentNetworkAddress = string.Empty;
		public string DeviceType = string.Empty;
		public string ProfileID = string.Empty;
		public string ManufacturerID = string.Empty;

		public bool IsValid()
		{
			return MY != string.Empty && SH != string.Empty && SL != string.Empty;
		}

		/// <summary>
		/// "S" gives the short label, e.g. "ROUTER1 [1A2B]"; any other format gives every field.
		/// </summary>
		public string ToString(string format)
		{
			if (format == "S")
			{
				return string.Format("{0} [{1}]", NI, MY);
			}
			return string.Join(" ", new string[] { MY, SH, SL, NI, ParentNetworkAddress, DeviceType, ProfileID, ManufacturerID });
		}
	}
}
