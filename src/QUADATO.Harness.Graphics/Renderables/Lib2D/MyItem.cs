/*
 * Wraps a lookup key and turns it into display text. ToString resolves the key through the LRS
 * singleton and, when enabled, puts a user translation in front of it.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Core.Lrs;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	public struct MyItem
	{
		public const string NONE_KEY = "colNone";

		private const string SHORT = "X";

		public string Key;

		private bool _useTrans;

		public MyItem(string key, bool useTranslation)
		{
			Key = key;
			_useTrans = useTranslation;
		}

		/// <summary>
		/// Looks in the "Nailboard" section of LRS first, then in the general table. If neither has
		/// the key, the key itself is the text.
		/// </summary>
		public override string ToString()
		{
			string key = Key;
			if (Singleton<LRS>.Instance.ContainsString("Nailboard", Key))
			{
				key = Singleton<LRS>.Instance["Nailboard", Key, Key];
			}
			else if (Singleton<LRS>.Instance.ContainsString(Key))
			{
				key = Singleton<LRS>.Instance[Key, Key];
			}
			// With translation on, the result becomes "translation (text)". For example, a key
			// with LRS text "Alpha" and user translation "Alfa" gives "Alfa (Alpha)". The
			// translation lookup tries the general table before "Nailboard", which is the reverse
			// of the LRS order.
			if (_useTrans)
			{
				if (Singleton<UserTranslation>.Instance.ContainsString(Key))
				{
					key = Singleton<UserTranslation>.Instance[Key] + " (" + key + ")";
				}
				else if (Singleton<UserTranslation>.Instance.ContainsString("Nailboard", Key))
				{
					key = Singleton<UserTranslation>.Instance["Nailboard", Key] + " (" + key + ")";
				}
			}
			return key;
		}
	}
}
