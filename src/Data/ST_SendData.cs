using System;

namespace ZigBeeOp.Data
{
	/// <summary>
	/// define a sending data struct contain a CommonData and the time span to send next data
	/// </summary>
	public struct ST_SendData
	{
		public DateTime time;				// time span
		public CommonData data;			// common data

		/// <summary>
		/// time is when this item is due: now plus Delay milliseconds.
		/// </summary>
		public ST_SendData(CommonData _data, int Delay)
		{
			data = _data;
			time = DateTime.Now;
			time = time.AddMilliseconds(Delay);
		}

        public ST_SendData(ST_SendData send)
        {
            time = send.time;
            data = send.data;
        }
	}
}
