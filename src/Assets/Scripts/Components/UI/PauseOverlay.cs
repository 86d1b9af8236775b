/*
 * Shows a pause overlay with the level number, quest progress and earned stars, and stops and
 * resumes game time through TimeManager. Pause fills in the quest display before raising the
 * Animator's Show flag, and Continue lowers the flag again. The Paused flag makes a repeated call
 * to either one do nothing. When AutoPause is set, losing application focus pauses the game, but
 * only while the character is alive.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.UI
{
  public class PauseOverlay : BaseComponent
  {
    public bool AutoPause;

    public Animator Animator;
    public Text Level;
    public Image[] Stars;
    public Text[] Quests;
    public Image[] Ticks;

    public float FadeAlpha;

    /// <summary>
    /// Because Pause and Continue each check this flag, the calls this class makes to TimeManager
    /// alternate between Pause and Resume.
    /// </summary>
    private bool Paused = false;

    private static string ShowParamater = "Show";
    public void Pause()
    {
      if (!Paused)
      {
        Paused = true;
        UpdateQuests();
        Animator.SetBool(ShowParamater, true);
        TimeManager.Instance.Pause();
      }
    }
    public void Continue()
    {
      if (Paused)
      {
        Paused = false;
        Animator.SetBool(ShowParamater, false);
        TimeManager.Instance.Resume();
      }
    }

    protected void UpdateQuests()
    {
      Level.text = string.Format(LocalizationManager.Instance.CurrentLocalization.LevelFormat, LocalDataHelper.Level);

      // Quests and Ticks are indexed together, so Ticks and both QuestManager lists need at least
      // as many entries as Quests.
      for (int x = 0; x < Quests.Length; x++)
      {
        QuestManager.Instance.UpdateQuestText(Quests[x], Ticks[x], QuestManager.Instance.CurrentLevelQuests.Quests[x], QuestManager.Instance.QuestProgress[x]);
        Quests[x].color = Quests[x].color.A(QuestManager.Instance.QuestProgress[x].ProgressPercent < 100f ? FadeAlpha : 1f);
        Ticks[x].color = Ticks[x].color.A(QuestManager.Instance.QuestProgress[x].ProgressPercent == 100f ? 1f : 0f);
      }
      for (int x = 0; x < Stars.Length; x++)
      {
        Stars[x].color = Stars[x].color.A(x < QuestManager.Instance.Completed ? 1f : FadeAlpha);
      }
    }

    protected void OnApplicationFocus(bool focused)
    {
      if (AutoPause)
        if (!focused)
          if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
            Pause();
    }
  }
}
