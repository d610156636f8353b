/*
 * Read-only holder for one story sequence: its credits phrases, name, text alignment, reset flag
 * and frame rate.
 */
using Dugen;

namespace TellaNor
{
	public class StoryData
	{
		private CreditsPhrase[] credits;
		private int allPhrases;
		/// <summary>
		/// The initial values of alignment and fps are always replaced by the only constructor.
		/// </summary>
		private TextAlignment alignment = TextAlignment.TEXT_CENTER;
		private string name;
		private bool reset;
		private int fps = 1;

		public StoryData(CreditsPhrase[] credits, string name, TextAlignment alignment,
				bool reset, int fps)
		{
            this.credits = credits;
            // A null phrase array gives a Count of zero, while GetPhrases still returns null.
            this.allPhrases = credits != null ? credits.Length : 0;
			this.name = name;
			this.alignment = alignment;
			this.reset = reset;
			this.fps = fps;
		}

		public int GetFPS()
		{
			return fps;
		}

		public bool NeedReset()
		{
			return reset;
		}

		public string GetName()
		{
			return name;
		}

		public int Count()
		{
			return allPhrases;
		}

		public CreditsPhrase[] GetPhrases()
		{
			return credits;
		}


		public TextAlignment GetAlignment()
		{
			return alignment;
		}		
	}
}
