/*
 * Keeps running totals for one direction of a link: AddData counts one transfer and adds its byte
 * count, so calls of 10 and 5 give TotalTimes 2 and TotalBytes 15.
 */
namespace ZigBeeOp
{
    public class DataTransfered
    {
        private int         mTotalTimes;
        private int         mTotalBytes;

		public DataTransfered()
		{
			Reset();
		}

		public void Reset()
		{
			mTotalBytes		= 0;
            mTotalTimes		= 0;
		}

        public void AddData(int length)
        {
            mTotalTimes++;
            mTotalBytes += length;
        }

        public int TotalTimes
        {
            get { return mTotalTimes; }
        }

        public int TotalBytes
        {
            get { return mTotalBytes; }
        }
    }
}
