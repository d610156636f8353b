// Stand-in for Android.Widget: the layouts the activity puts the game view and the ad banner in.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public Orientation Orientation { get; set; }

		public LinearLayout(Context context) : base(context)
		{
		}

		public void SetGravity(GravityFlags gravity)
		{
		}
	}
}
