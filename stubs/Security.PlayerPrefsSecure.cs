// Stand-in for the PlayerPrefsSecure plug-in: the project calls only Init, and the engine
// stand-in's PlayerPrefs need no set-up.
namespace Security
{
	public static class PlayerPrefsSecure
	{
		public static void Init()
		{
		}
	}
}
