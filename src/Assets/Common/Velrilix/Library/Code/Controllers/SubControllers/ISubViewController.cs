// One of the Game scene's sub-views (matchmaking, progress ladder, question, mini store): GameController shows one at a time.
public interface ISubViewController
{
	void Show(object data = null);
	void Hide();
	string GetLoggingName();
}
