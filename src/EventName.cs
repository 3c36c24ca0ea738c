/// <summary>
/// Game event names, starting with NONE: server list, tutorial, deck menu, download, unzip and skin
/// change.
/// </summary>
public enum EventName
{
	NONE,
	ServerListUpdate,

	ToturialShowMask,
	TutorialEvent,
	TutorialChaterEvent,
	TutorialEventByList,
	TutorialEventGUIEditor,
	TutorialEventGUIPageEditor,
	TutorialEnd,

	OnNtDeckCreateMenuEvent,

	DownloadSuccess,
	DownloadFail,
	UnzipSucess,
	UnzipFail,

	SkinChangeUpdate
}
