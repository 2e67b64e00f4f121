namespace GalraTix
{
	/// <summary>
	/// Waits the given seconds of real time, so it still ends while Time.timeScale is 0.
	/// </summary>
	public class WaitForSecondsRealtime : UnityEngine.WaitForSecondsRealtime
	{
		public WaitForSecondsRealtime(float time) : base(time)
		{
		}
	}
}
