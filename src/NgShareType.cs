public enum NgShareType
{
	/// <summary>
	/// ShotPic is 0, so an unset field reads as ShotPic.
	/// </summary>
	ShotPic,
	Link,
	// The shot shared as one picture
	Picture = ShotPic,
}
