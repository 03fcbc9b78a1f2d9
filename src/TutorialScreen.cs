/*
 * Counts down while both tutorial buttons are held, beeping at each whole second, then hides this
 * screen and shows the gameplay UI. A static flag lets later loads skip straight past it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreen : MonoBehaviour
{
    [SerializeField] TutorialButton leftButton;
    [SerializeField] TutorialButton rightButton;

    [SerializeField] Text countdownText;

    /// <summary>
    /// Static, so it keeps its value across scene reloads, and Start then skips the tutorial.
    /// </summary>
    public static bool hasDoneTutorial = false;

    float timeToHold = 4.0f;
    // Start is called before the first frame update
    void Start()
    {
        if (hasDoneTutorial)
        {
            DidTutorial();
        }
    }

    void DidTutorial()
    {
        hasDoneTutorial = true;
        gameObject.SetActive(false);
        UIManager.Instance().ShowGameplayUI();
    }

    // Update is called once per frame
    void Update()
    {
        var bothButtonsArePressed = leftButton.isPressed && rightButton.isPressed;
        if (bothButtonsArePressed)
        {
            // Truncating before and after the decrement finds a crossed whole second. For example,
            // 4.0 falling to 3.98 gives 4 then 3, so a beep plays and "3" shows. The hold ends at
            // 1.0, about three seconds in.
            int lastSecond = (int)timeToHold;
            timeToHold -= Time.deltaTime;
            int currentSecond = (int)timeToHold;
            if (timeToHold <= 1.0f)
            {
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep, 1.0f);
                DidTutorial();
            }
            else
            {
                if (currentSecond != lastSecond)
                {
                    SoundManager.PlaySound2D(GameSound.Tutorial_ShortBeep, 1.0f);
                }
                countdownText.text = currentSecond.ToString();
            }
        }
        else
        {
            // Releasing either button restarts the full countdown.
            timeToHold = 4;
            countdownText.text = string.Empty;
        }

    }
}
