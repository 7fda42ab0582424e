/*
 * Three small helpers for the I2 Localization library: a component that registers itself as a
 * parameter manager while enabled, a component that switches to a set language when clicked, and
 * static shortcuts to term translation.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		public virtual void	OnEnable()
		{
			// The Contains check prevents duplicates, and the full relocalize runs only when the
			// component is newly added.
			if (!LocalizationManager.ParamManagers.Contains(this))
			{
				LocalizationManager.ParamManagers.Add(this);
				LocalizationManager.LocalizeAll(true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove(this);
		}

		/// <summary>
		/// Returns null for every parameter name unless a subclass overrides it.
		/// </summary>
		public virtual string GetParameterValue (string ParamName)	{ return null; }
	}
}

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		void OnClick()
		{
			ApplyLanguage();
		}

		public void ApplyLanguage()
		{
			// A language name the manager doesn't have is ignored, leaving the current language
			// unchanged.
			if (LocalizationManager.HasLanguage(_Language))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get( string Term)
		{
			// Applies the right-to-left fix only when the current language is right-to-left.
			return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left);
		}

		public static string Get( string Term, bool FixForRTL)
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL);
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL)
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers)
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers);
		}
	}
}
