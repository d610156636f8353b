/*
 * Holds the player's preferences and unlock progress, and stores them as a fixed-order binary
 * record. Save writes each field with a BinaryWriter in a set sequence, and Load reads them back
 * in that same sequence into a fresh instance. If a read fails, every field not yet read keeps its
 * constructor default. The language helpers use the explicit choice first, then the device
 * language, then US English. CanShowRateUs decides whether to show the rating prompt from the
 * stored answer and the time since the last ask.
 */
using System;
using System.IO;
using System.Text;

namespace TellaNor
{
	public class Settings
	{
		public bool enableBGM = true;
		public bool enableSounds = true;
		public bool needResume;
		/// <summary>
		/// Indexed by the integer value of Dugen.PlayerClass. Save writes and Load reads exactly 32
		/// booleans for it, so changing the length shifts every later field in the stored record.
		/// </summary>
		public bool[] knownClasses = new bool[32];
		/// <summary>
		/// Save writes and Load reads exactly 12 booleans for this array. Like knownClasses,
		/// changing its length moves all the fields stored after it.
		/// </summary>
		public bool[] knownEndings = new bool[12];
		public bool hardCoreOpened = false;
		public bool showBlood;
		public int soundVolume = 50;
		public int bgmVolume = 50;
		public bool showInGameMap = false;

		/// <summary>
		/// LANGUAGE_DEFAULT means no explicit choice, so GetLanguage falls back to detecting the
		/// device language.
		/// </summary>
		public LanguageSetting locale = LanguageSetting.LANGUAGE_DEFAULT;
		public int lastGameMode = 1;
		public bool lastEducation = true;

		public RateQuestion rateQuestion = RateQuestion.Later;
		/// <summary>
		/// Zero ticks in UTC. With this default the span in CanShowRateUs is huge, so the prompt
		/// may show at once.
		/// </summary>
		public DateTime lastAskedForRate = new DateTime(0, DateTimeKind.Utc);
		
		public Settings()
		{
			knownClasses[(int)Dugen.PlayerClass.WARRIOR] = true;
			knownClasses[(int)Dugen.PlayerClass.ROGUE] = true;
		}

		/// <summary>
		/// Returns true only for warrior and rogue. It does not read knownClasses.
		/// </summary>
		public bool IsUnlocked(Dugen.PlayerClass pClass)
		{
			if (pClass == Dugen.PlayerClass.WARRIOR || pClass == Dugen.PlayerClass.ROGUE)
			{
				return true;
			}

			return false;
		}

		public Dugen.PlayerClass[] UnlockClasses(Dugen.PlayerClass pClass, int gameMode)
		{
			return null;
		}

		/// <summary>
		/// The write order here is the file format, and Load must read in exactly the same order.
		/// Exceptions are logged and not rethrown, so the caller gets no sign that saving failed.
		/// </summary>
		public void Save()
		{
			Stream outStream = null;
			BinaryWriter writer = null;

			try
			{
				outStream = Dugen.IOHelper.OpenOutputFileStream("settings.dat");
				writer = new BinaryWriter(outStream, Encoding.UTF8);

				writer.Write(enableBGM);
				writer.Write(enableSounds);
				for (int i = 0; i < knownClasses.Length; i++)
				{
					writer.Write(knownClasses[i]);
				}

				for (int i = 0; i < knownEndings.Length; i++)
				{
					writer.Write(knownEndings[i]);
				}

				writer.Write(hardCoreOpened);
				writer.Write(soundVolume);
				writer.Write(bgmVolume);
				writer.Write(showBlood);
				// Enums are stored as their Int32 values.
				writer.Write((int)locale);
				writer.Write(lastGameMode);
				writer.Write(lastEducation);
				writer.Write((int)rateQuestion);
				// The DateTime is stored only as its Int64 tick count. Load rebuilds it with UTC
				// kind.
				writer.Write(lastAskedForRate.Ticks);
				writer.Write(showInGameMap);
			}
			catch (Exception ex)
			{
				Dugen.Logger.Log("Caught exception in Settings.Save: {0}", ex.ToString());
			}


			// Closing sits in its own try, so cleanup is still attempted after a write failure.
			// The writer is closed before its underlying stream.
			try
			{

				Dugen.IOHelper.CloseStreamWriter(writer);
				Dugen.IOHelper.CloseStream(outStream);
			}
			catch (Exception ex)
			{
				Dugen.Logger.Log("Caught exception in Settings.Save: {0}", ex.ToString());
			}


			return;
		}
		
		/// <summary>
		/// Fields read before an exception keep their loaded values, and later ones keep their
		/// defaults. For example, a record that ends right after the tick count hits end of stream,
		/// so showInGameMap stays false.
		/// </summary>
		public static Settings Load()
		{
			Settings settings = new Settings();

			BinaryReader reader = null;
			Stream inStream = null;

			try
			{
				inStream = Dugen.IOHelper.OpenInputFileStream("settings.dat");
				reader = new BinaryReader(inStream, Encoding.UTF8);

				settings.enableBGM = reader.ReadBoolean();
				settings.enableSounds = reader.ReadBoolean();

				for (int i = 0; i < settings.knownClasses.Length; i++)
				{
					settings.knownClasses[i] = reader.ReadBoolean();
				}

				for (int i = 0; i < settings.knownEndings.Length; i++)
				{
					settings.knownEndings[i] = reader.ReadBoolean();
				}

				settings.hardCoreOpened = reader.ReadBoolean();
				settings.soundVolume = reader.ReadInt32();
				settings.bgmVolume = reader.ReadInt32();

				settings.showBlood = reader.ReadBoolean();

				// The cast does not check the value, so an unknown integer is kept as it is.
				settings.locale = (LanguageSetting)reader.ReadInt32();

				settings.lastGameMode = reader.ReadInt32();
				settings.lastEducation = reader.ReadBoolean();

				settings.rateQuestion = (RateQuestion)reader.ReadInt32();
				long ticks = reader.ReadInt64();
				settings.lastAskedForRate = new DateTime(ticks, DateTimeKind.Utc);

				settings.showInGameMap = reader.ReadBoolean();
			}
			catch (Exception ex)
			{
				Dugen.Logger.Log("Caught exception in Settings.Load: {0}", ex.ToString());
			}


			try
			{

				Dugen.IOHelper.CloseStreamReader(reader);
				Dugen.IOHelper.CloseStream(inStream);
			}
			catch (Exception ex)
			{
				Dugen.Logger.Log("Caught exception in Settings.Load: {0}", ex.ToString());
			}

			
			return settings;
		}

		/// <summary>
		/// Maps the two-letter language code of the Java default locale to a LanguageSetting
		/// through LanguageBinding.
		/// </summary>
		public LanguageSetting DetectLanguage()
		{
			String locale = Java.Util.Locale.Default.Language;
			return LanguageBinding.GetLangForTwoLetters(locale);
		}

		/// <summary>
		/// Resolution order is the stored locale, then the detected device language, then
		/// LANGUAGE_ENGLISH_US as the final fallback.
		/// </summary>
		public LanguageSetting GetLanguage()
		{
			LanguageSetting chooseLang;
			if (locale != LanguageSetting.LANGUAGE_DEFAULT)
			{
				return locale;
			}
			
			chooseLang = DetectLanguage();
			if (chooseLang != LanguageSetting.LANGUAGE_DEFAULT)
			{
				return chooseLang;
			}

			return LanguageSetting.LANGUAGE_ENGLISH_US;
		}

		public String GetLanguageName()
		{
			LanguageSetting chooseLang = GetLanguage();
			if (chooseLang == LanguageSetting.LANGUAGE_DEFAULT)
			{
				return "en";
			}

			return LanguageBinding.GetTwoLettersFor(chooseLang);
		}

		/// <summary>
		/// True only while the answer is Later and more than five hours have passed. Example: if
		/// last asked at 10:00 UTC, the span at 15:00 is exactly 5.0 and returns false, while at
		/// 15:01 it returns true.
		/// </summary>
		public bool CanShowRateUs()
		{
			if (rateQuestion != RateQuestion.Later)
			{
				return false;
			}

			DateTime now = DateTime.UtcNow;
			TimeSpan span = now - lastAskedForRate;

			if (span.TotalHours > 5.0)
			{
				return true;
			}

			return false;
		}
	}
}
