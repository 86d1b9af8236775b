/*
 * Tracks the active language and lets the player cycle through the available ones. The current
 * entry is looked up from the stored language id the first time it is read. Next and Previous step
 * through the pack's list, save the new id and fire LocaleChanged so listeners can refresh. Start
 * fires that event once when the stored language is not English.
 */
using System;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.Managers
{
	public class LocalizationManager : BaseComponent
	{
		public LocalizationPack Localizations;
		
		protected override void Awake()
		{
			// Instance is assigned before base.Awake runs, so it is already set during anything
			// base.Awake does.
			Instance = this;
			base.Awake();
		}
		
		protected override void Start()
		{
			// Reading CurrentLocalization here triggers the first lookup. The event is skipped
			// when the stored language is English.
			if (CurrentLocalization.LocalizationId != Languages.English)
				EventManager.Global.Fire(Events.LocaleChanged, CurrentLocalization);
			
			base.Start();
		}
		
		public static LocalizationManager Instance { get; private set; }
		
		private Localization _current;
		private int _currentIndex;
		
		public Localization CurrentLocalization
		{
			get
			{
				// The lookup runs only once. After that, _current and _currentIndex change only
				// through Next and Previous.
				if (_current == null)
				{
					_current = Localizations.GetByLocalizationId(LocalDataHelper.Localization);
					_currentIndex = Localizations.Localizations.QIndexOf(_current);
				}
					
				return _current;
			}
		}
		
		/// <summary>
		/// Relies on CurrentLocalization having been read so that _currentIndex matches _current;
		/// if it has not, stepping starts from index 0.
		/// </summary>
		public void Next()
		{
			// Wraps forward: with 3 entries, index 2 becomes (2+1)%3 = 0.
			_currentIndex = (_currentIndex + 1) % Localizations.Localizations.Count;
			_current = Localizations.Localizations[_currentIndex];
			
			LocalDataHelper.Localization = _current.LocalizationId;
			EventManager.Global.Fire(Events.LocaleChanged, CurrentLocalization);
			
			GC.Collect();
		}
		
		public void Previous()
		{
			// Wraps backward: index 0 becomes Count-1, for example 2 when there are 3 entries.
			_currentIndex = _currentIndex == 0 ? Localizations.Localizations.Count - 1 : _currentIndex - 1;
			_current = Localizations.Localizations[_currentIndex];
			
			LocalDataHelper.Localization = _current.LocalizationId;
			EventManager.Global.Fire(Events.LocaleChanged, CurrentLocalization);
			
			GC.Collect();
		}
	}
}
