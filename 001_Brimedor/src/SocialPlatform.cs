/// <summary>
/// Social services the code targets: Facebook, Game Center or Play Game Service.
/// </summary>
public enum SocialPlatform
{
	Facebook,
	GameCenter,
	PlayGameService
}
