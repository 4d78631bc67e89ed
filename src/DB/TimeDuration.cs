namespace DB
{
	/// <summary>
	/// A server time span in seconds, with its length and the reciprocal that progress bars multiply
	/// elapsed seconds by. A span of zero or less length gives a reciprocal of 0.
	/// </summary>
	public class TimeDuration
	{
		public int startTime;

		public int endTime;

		public int duration;

		public float oneOverTimeDuration;

		public void Set(int start, int end)
		{
			startTime = start;
			endTime = end;
			duration = end - start;
			oneOverTimeDuration = duration > 0 ? 1f / duration : 0f;
		}
	}
}
