namespace ZigBeeOp.ZigBee
{
	/// <summary>
	/// A module's settings as the settings dialog's PropertyGrid shows them; numbers are hex text.
	/// </summary>
	public class XBee
	{
		/// <summary>
		/// The module's BD codes.
		/// </summary>
		public enum emBaudrate
		{
			Baud1200 = 0,
			Baud2400 = 1,
			Baud4800 = 2,
			Baud9600 = 3,
			Baud19200 = 4,
			Baud38400 = 5,
			Baud57600 = 6,
			Baud115200 = 7,
		}

		public string DH { get; set; } = string.Empty;
		public string DL { get; set; } = string.Empty;
		public emBaudrate Baudrate { get; set; }
		public string PanID { get; set; } = string.Empty;
		public string NI { get; set; } = string.Empty;
		public string FirmwareID { get; set; } = string.Empty;
		public string SH { get; set; } = string.Empty;
		public string SL { get; set; } = string.Empty;
		public string MY { get; set; } = string.Empty;
		public string CH { get; set; } = string.Empty;
	}
}
