// Stand-in for Android.Media.MediaPlayer (background music): plays nothing, only keeps the player's state.
using Java.IO;

namespace Android.Media
{
	public class MediaPlayer
	{
		FileDescriptor source;
		bool prepared;

		public bool Looping { get; set; }
		public bool IsPlaying { get; private set; }

		public void Reset()
		{
			source = null;
			prepared = false;
			IsPlaying = false;
		}

		public void SetDataSource(FileDescriptor fd, long offset, long length)
		{
			source = fd;
		}

		public void Prepare()
		{
			prepared = source != null;
		}

		public void Start()
		{
			IsPlaying = prepared;
		}

		public void Pause()
		{
			IsPlaying = false;
		}

		public void Stop()
		{
			IsPlaying = false;
			prepared = false;
		}

		/// <summary>
		/// The volume is dropped in this stub; Android's MediaPlayer sets each channel's level.
		/// </summary>
		public void SetVolume(float leftVolume, float rightVolume)
		{
		}
	}
}
