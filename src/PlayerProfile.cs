/*
 * Keeps the player's persisted tutorial completion, best score, rating-prompt flag and sound
 * toggle as PlayerPrefs-backed fields. InitializeProfile creates each field with its key and
 * default and loads it. The fields stay null until then, so every getter and setter depends on it
 * being called first. Each setter updates its value and saves it immediately.
 */
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Save;

public class PlayerProfile : SingletonMonoBehaviour<PlayerProfile>
{
    private BoolPlayerPrefsField m_TutorialDone;

    private IntPlayerPrefsField m_BestScore;

    private BoolPlayerPrefsField m_ShouldAskToRate;
    
    private BoolPlayerPrefsField m_SoundEnabled;
    
    public bool TutorialDone
    {
        get { return m_TutorialDone.GetValue(); }
    }

    public void TutorialCleared()
    {
        m_TutorialDone.SetValue(true);
        m_TutorialDone.Save(false);
    }

    public int BestScore
    {
        get { return m_BestScore.GetValue(); }
    }

    public void SetAndSaveBestScore(int score)
    {
        // Only a higher score is stored, so equal or lower scores leave the saved best unchanged.
        if (score > BestScore)
        {
            m_BestScore.SetValue(score);
            m_BestScore.Save(true);
        }
    }

    public bool ShouldAskToRate
    {
        get { return m_ShouldAskToRate.GetValue(); }
    }

    /// <summary>
    /// Both the rated and the declined rating answers call this, as does Rate.
    /// </summary>
    public void HasRatedGame()
    {
        m_ShouldAskToRate.SetValue(false);
        m_ShouldAskToRate.Save(true);
    }

    public bool SoundEnabled
    {
        get { return m_SoundEnabled.GetValue(); }
    }
    
    public void SetAndSaveSoundPreferences(bool value)
    {
        m_SoundEnabled.SetValue(value);
        m_SoundEnabled.Save(false);
    }

    public void InitializeProfile()
    {
        m_BestScore = new IntPlayerPrefsField("BestScore", 0);
        m_BestScore.Load();

        m_TutorialDone = new BoolPlayerPrefsField("TutorialDone", false);
        m_TutorialDone.Load();

        m_ShouldAskToRate = new BoolPlayerPrefsField("ShouldAskToRate", true);
        m_ShouldAskToRate.Load();

        m_SoundEnabled = new BoolPlayerPrefsField("SoundEnabled", true);
        m_SoundEnabled.Load();
    }
}
