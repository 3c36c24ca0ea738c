/*
 * Scene kinds numbered from None at 0. GAMESCENE_TYPE_MAX (6) follows CardList, and TYPE_MAX (8)
 * follows _SoftwareReset.
 */
namespace Cute
{
	public enum SceneType
	{
		None,
		_Splash,
		GameTitle,
		Title,
		Battle,
		CardList,
		GAMESCENE_TYPE_MAX,
		_SoftwareReset,
		TYPE_MAX
	}
}
