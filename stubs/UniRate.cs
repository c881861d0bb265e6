// Stand-in for UniRate, a store-rating prompt service: it counts the levels loaded as uses and,
// once they reach usesUntilPrompt, asks its listeners at each load until it has shown one prompt.
// The prompt is printed; the store page is opened through Application.OpenURL.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    public delegate bool ShouldUniRatePromptForRatingDelegate();
    public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

    public int usesUntilPrompt = 3;
    public string ratingURL = "market://details?id=YOUR_BUNDLE_ID";
    public int usesCount;
    public bool promptShown;

    static UniRate instance;

    /// <summary>One object that survives level loads, made on first use.</summary>
    public static UniRate Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("UniRate");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UniRate>();
            }
            return instance;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        usesCount++;
        if (usesCount >= usesUntilPrompt && !promptShown) PromptIfNetworkAvailable();
    }

    /// <summary>Asks every listener; the prompt shows only when none says no.</summary>
    public void PromptIfNetworkAvailable()
    {
        if (ShouldUniRatePromptForRating != null)
            foreach (ShouldUniRatePromptForRatingDelegate ask in ShouldUniRatePromptForRating.GetInvocationList())
                if (!ask()) return;
        promptShown = true;
        Debug.Log("UniRate: Rate this game? If you enjoy it, please take a moment to rate it. [Rate] [Remind me later] [No, thanks]");
    }

    void UniRateUserWantToRate()
    {
        Application.OpenURL(ratingURL);
    }
}
