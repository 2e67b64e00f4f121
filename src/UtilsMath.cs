namespace GalraTix
{
	public static class UtilsMath
	{
		/// <summary>
		/// The line through (x0, y0) and (x1, y1), taken at x.
		/// </summary>
		public static float LinearFunc(float x0, float x1, float y0, float y1, float x)
		{
			return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
		}

		/// <summary>
		/// Maps an angle in degrees to -180..180.
		/// </summary>
		public static float NormalizeAngle(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
				angle -= 360f;
			else if (angle < -180f)
				angle += 360f;
			return angle;
		}
	}
}
