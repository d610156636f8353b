namespace TellaNor
{
	// element ids of the "mainmenu" scene in Gui.xml
	public enum MainMenuElements
	{
		START_BUTTON = 1,
		LEVEL_BUTTON = 2,
		SETTINGS_BUTTON = 3,
		LEVEL_LABEL = 4,
		LOGO_BUTTON = 5,
		CREDIT_BUTTON = 6,
		GPLAY_BUTTON = 7
	}
}
