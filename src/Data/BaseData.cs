/*
 * Defines the abstract base for list rows, a row type for one character code, and the settings of
 * a timed wait. A row's GetItemStrings output lines up by index with the static headers and column
 * widths.
 */
using System;

namespace ZigBeeOp.Data
{
	/// <summary>
	/// base class for all data struct
	/// </summary>
	public abstract class BaseData
	{
        /// <summary>
        /// Each entry is the text of one column of the row.
        /// </summary>
        public abstract string[] GetItemStrings();
        public abstract BaseData Copy();
	}

	/// <summary>
	/// define the ascii list item struct
	/// </summary>
	public class AsciiData : BaseData
	{
		public int id;					// char index
		public ST_Symbol Symbol;		//symbol struct

        public AsciiData()
        {
            Symbol = new ST_Symbol();
        }
		
		public AsciiData(int index, ST_Symbol sym)
		{
			id = index;
			Symbol = sym;
		}

        public static string[] GetHeaderStrings()
        {
            return new string[] { "No.", "Hex", "ASCII", "Symbol" };
        }
        public override BaseData  Copy()
        {
 	        throw new Exception("The method or operation is not implemented.");
        }
        public static int[] GetDefaultColumnWidths()
        {
            return new int[] { 60, 100, 100, 400 };
        }

        public override string[] GetItemStrings()
        {
            string[] ret = new string[4] { id.ToString(), null, null, null };
            // Hex is upper case and padded to two digits: id 10 gives "A", then "0A"; id 200 gives
            // "C8".
            string hex = Convert.ToString(id, 16).ToUpper();
            hex = id < 16 ? "0" + hex : hex;
            ret[1] = hex;
            // Convert.ToChar throws OverflowException for an id below 0 or above 65535.
            ret[2] = Convert.ToChar(id).ToString();
            // The symbol column stays empty unless UseSymbol is set and ShowNothing is not.
            ret[3] = Symbol.UseSymbol && !Symbol.ShowNothing ? Symbol.Symbol : "";

            return ret;
            
        }
	}

    /// <summary>
    /// define the auto send option struct
    /// </summary>
    public class WaitInfo
    {
        #region Enums

        public enum enumPeriodUnit
        {
            MilliSecond=0,
            Second = 1,
            Minute=2,
            Hour = 3
        }

        #endregion

        public int WaitPeriod = 1;
        public enumPeriodUnit WaitPeriodUnit = enumPeriodUnit.Second;
        /// <summary>
        /// Defaults to the moment the object is created.
        /// </summary>
        public DateTime WaitToTime = DateTime.Now;

        public WaitInfo()
        {
        }
        public WaitInfo(WaitInfo info)
        {
            WaitPeriod = info.WaitPeriod;
            WaitPeriodUnit = info.WaitPeriodUnit;
            WaitToTime = info.WaitToTime;
        }

        /// <summary>
        /// Scales WaitPeriod by the unit: 5 with Minute gives 60000 * 5 = 300000. The product is
        /// computed as a long before it becomes a double.
        /// </summary>
        public double WaitPeriodInMilliSeconds
        {
            get
            {
                long multiple = 1;
                switch (WaitPeriodUnit)
                {
                    case enumPeriodUnit.MilliSecond:
                        multiple = 1;
                        break;
                    case enumPeriodUnit.Second:
                        multiple = 1000;
                        break;
                    case enumPeriodUnit.Minute:
                        multiple = 60 * 1000;
                        break;
                    case enumPeriodUnit.Hour:
                        multiple = 60 * 60 * 1000;
                        break;
                }
                return multiple * WaitPeriod;
            }
        }
    }
}
