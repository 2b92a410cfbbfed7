/*
 * Shows a score as a radial fill and a text label. DisplayNewValues sets the colors and text,
 * resets the fill to zero and sets TargetPercentage, whose setter stops running coroutines and
 * starts AnimatePercentage. That coroutine moves the animated value toward the target one step per
 * frame. Each change of the animated value repaints the fill amount and its color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class ScoringDial : MonoBehaviour
{
    public Image Background;
    public Image FillImage;
    public TMP_Text Text;
    /// <summary>
    /// Seconds for a fill from 0 to 1; Start replaces this default with the GameManager dial
    /// setting.
    /// </summary>
    float _dialFullFillSpeed = 1f;
    [Range(0f, 1f)]
    float _TargetPercentage = .75f;
    [Range(0f, 1f)]
    float _CurrAnimatedPercentage = 0f;

    // in colors
    Color LowColor = Color.white;
    Color MidColor = Color.yellow;
    Color HighColor = Color.black;

    public float TargetPercentage
    {
        get { return _TargetPercentage; }
        set
        {
            _TargetPercentage = value;
            this.StopAllCoroutines();
            StartCoroutine(AnimatePercentage());
        }
    }
    float CurrAnimatedPercentage
    {
        get { return _CurrAnimatedPercentage; }
        set
        {
            _CurrAnimatedPercentage = value;
            SetFillAmount(_CurrAnimatedPercentage);
        }
    }

    public void DisplayNewValues(Color Low, Color Mid, Color High, float ValNumerator, float ValDenominator, string endTxt = "")
    {
        LowColor = Low;
        MidColor = Mid;
        HighColor = High;

        // A positive numerator over zero gives infinity, which clamps to 1; zero over zero scores 0.
        float score = Mathf.Clamp(ValNumerator / ValDenominator, 0f, 1f);
        if (float.IsNaN(score)) score = 0f;

        SetShowHide(true);
        // Whole numerators print plainly and others with two decimals: 3 over 4 gives "3/4", 2.5
        // over 4 gives "2.50/4".
        if (ValNumerator == Mathf.Floor(ValNumerator) )
        {
            SetText($"{ValNumerator}/{ValDenominator}{endTxt}");
        }
        else
        {
            SetText($"{ValNumerator:F2}/{ValDenominator}{endTxt}");
        }

        CurrAnimatedPercentage = 0f;
        TargetPercentage = score;
    }

    public void SetShowHide(bool show)
    {
        this.gameObject.SetActive(show);
    }
    public void SetText(string s)
    {
        if (Text != null)
        {
            Text.text = s;
            Text.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont; 
        }

    }

    void SetFillAmount(float fillAmount)
    {
        if (FillImage != null) {
            FillImage.fillAmount = fillAmount;
            FillImage.color = PercentageColor(fillAmount);
        }
    }
    IEnumerator AnimatePercentage()
    {
        if (CurrAnimatedPercentage != TargetPercentage)
        {
            yield return null;
            if (CurrAnimatedPercentage < TargetPercentage)
            {
                // Each step is deltaTime divided by _dialFullFillSpeed, capped at the remaining
                // gap so the value lands exactly on the target: with speed 1 and deltaTime 0.02,
                // going from 0 to 0.75 takes about 38 frames.
                CurrAnimatedPercentage += Mathf.Min(Time.deltaTime * (1f / _dialFullFillSpeed), Mathf.Abs(TargetPercentage - CurrAnimatedPercentage));
            }
            else
            {
                CurrAnimatedPercentage += Mathf.Max(Time.deltaTime * -(1f / _dialFullFillSpeed), -Mathf.Abs(TargetPercentage - CurrAnimatedPercentage));
            }
            // Starts a fresh coroutine for each step; the chain ends once the animated value
            // equals the target.
            StartCoroutine(AnimatePercentage());
        }
    }
    /// <summary>
    /// Below half the color blends Low to Mid, and from half up it blends Mid to High: 0.25 is
    /// halfway between Low and Mid.
    /// </summary>
    Color PercentageColor(float p)
    {
        if (p < .5f)
        {
            return Color.Lerp(LowColor, MidColor, Mathf.Clamp(p * 2f, 0f, 1f));
        } 
        else
        {
            return Color.Lerp(MidColor, HighColor, Mathf.Clamp((p-.5f) * 2f, 0f, 1f));
        }
    }
    void SetInitSettings()
    {
        if(Background != null)
        {
            Background.color = SingletonPersistant<GameManager>.Instance.iSet.topBar.dials.DialBackgroundColor;
        }
        _dialFullFillSpeed = SingletonPersistant<GameManager>.Instance.iSet.topBar.dials.fullFillSpeed;

        SetFillAmount(0f);
    }

    void Start() { SetInitSettings(); }
}
