/*
 * Keeps one clamped count and mirrors it into the slider, the input text and the two buttons'
 * enabled state. Slider and input changes come back through the NGUI onChange handlers hooked in
 * Awake. Until Init sets maxCount it is 0, so every value clamps to 0.
 */
using UnityEngine;

/// <summary>
/// A count picker: a slider over 0..maxCount with an input showing the count and add and
/// subtract buttons. Dragging, typing or a button sets CurrentCount, kept within 0..maxCount;
/// every change of the count is reported through onValueChanged.
/// </summary>
public class StandardProgressBar : MonoBehaviour
{
    public UISlider bar;
    public UIInput input;
    public UIButton addButton;
    public UIButton substractButton;

    public System.Action<int> onValueChanged;

    protected int maxCount;
    private int currentCount;
    private bool enabledInput = true;
    /// <summary>
    /// Set while UpdateUI writes the slider and input, so the change events that writing may raise
    /// are ignored instead of setting the count again.
    /// </summary>
    private bool updatingUI;

    private void Awake()
    {
        if (bar != null)
            EventDelegate.Add(bar.onChange, OnSliderChanged);
        if (input != null)
            EventDelegate.Add(input.onChange, OnInputChanged);
    }

    public int CurrentCount
    {
        get { return currentCount; }
        set
        {
            // A negative maxCount counts as 0; with maxCount 5, setting 7 gives 5 and -2 gives 0.
            // The UI is redrawn even when the count is unchanged, so typing 9 over a count of 5
            // puts 5 back in the input.
            int count = Mathf.Clamp(value, 0, Mathf.Max(0, maxCount));
            bool changed = count != currentCount;
            currentCount = count;
            UpdateUI();
            if (changed && onValueChanged != null)
                onValueChanged(currentCount);
        }
    }

    public virtual void Init(int initcount, int maxcount)
    {
        maxCount = maxcount;
        CurrentCount = initcount;
        UpdateUI();
    }

    /// <summary>
    /// A disabled bar shows its count but takes no input.
    /// </summary>
    public void Enabled(bool enable)
    {
        enabledInput = enable;
        if (bar != null)
        {
            Collider collider = bar.GetComponent<Collider>();
            if (collider != null)
                collider.enabled = enable;
        }
        if (input != null)
            input.enabled = enable;
        UpdateButtons();
    }

    public void OnAdd()
    {
        if (enabledInput)
            CurrentCount = currentCount + 1;
    }

    public void OnSubstract()
    {
        if (enabledInput)
            CurrentCount = currentCount - 1;
    }

    private void OnSliderChanged()
    {
        if (updatingUI || !enabledInput || bar == null)
            return;
        // Maps the slider's 0..1 position to a count: 0.46 of a maxCount of 10 rounds to 5.
        CurrentCount = Mathf.RoundToInt(bar.value * maxCount);
    }

    private void OnInputChanged()
    {
        if (updatingUI || !enabledInput || input == null)
            return;
        int count;
        // Text that is not a whole number leaves the count as it was.
        if (int.TryParse(input.value, out count))
            CurrentCount = count;
    }

    private void UpdateUI()
    {
        updatingUI = true;
        if (bar != null)
            UpdateBarUI(currentCount);
        if (input != null)
            input.value = currentCount.ToString();
        updatingUI = false;
        UpdateButtons();
    }

    protected virtual void UpdateBarUI(int count)
    {
        // Subclasses may draw the count differently; with maxCount 0 the slider sits at the start.
        bar.value = maxCount > 0 ? (float)count / maxCount : 0f;
    }

    private void UpdateButtons()
    {
        if (addButton != null)
            addButton.isEnabled = enabledInput && currentCount < maxCount;
        if (substractButton != null)
            substractButton.isEnabled = enabledInput && currentCount > 0;
    }
}
