using UnityEngine;

namespace Mimenia.SDK
{
	// A change the game made in Version to existing cities: OnVersionChanged runs once for a player whose save
	// was written by an earlier version of the game (a new game is already up to date).
	public abstract class VCReactor : MonoBehaviour
	{
		public GameVersion Version = new GameVersion(1, 0);

		protected virtual void Awake()
		{
			Player.OnAfterLoaded += OnPlayerLoaded;
		}

		protected virtual void OnDestroy()
		{
			Player.OnAfterLoaded -= OnPlayerLoaded;
		}

		private void OnPlayerLoaded(Player _player, bool _isFirstLoad)
		{
			if (_player.SaveVersion < Version && Version <= Player.CurrentVersion)
				OnVersionChanged(_player);
		}

		protected virtual void OnVersionChanged(Player _player)
		{
		}
	}
}
