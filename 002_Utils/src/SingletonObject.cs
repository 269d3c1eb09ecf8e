/// <summary>
/// Declares the single Initialize method that each panel shown here implements.
/// </summary>
public interface SingletonObject
{
	void Initialize();
}
