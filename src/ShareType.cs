/// <summary>
/// What a shared picture shows, passed with it to SocialManager.SharePicture.
/// </summary>
public enum ShareType
{
	GameHighScore
}
