/*
 * Lets the player pick a wake-up time on a circular slider and then go to sleep. The slider holds
 * the time to sleep from now: the value is the wake time minus SliderAdjustValue, which is the
 * current game time in hours. RotateSlider turns the slider so that zero sits at the current hour
 * on the dial. Gamepad axes, the ten-minute and one-hour buttons, and the setup routines all
 * change the slider and the chosen hour and minute together. Each of them ends by clamping to a
 * sleep limit. ActivatePanel sets that limit from the lowest of the oxygen, hunger and thirst
 * allowances, or from the chair cap. FallASleep then passes the chosen time to the day cycle.
 */
using DG.Tweening;
using Evlemex.OccupyMars;
using Rewired;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniStorm;
using UltimateSurvivalMod;
using TMPro;

namespace UltimateSurvival
{
    public class TimerPanel : MonoBehaviour
    {
        /// <summary>
        /// Which gamepad axis drives the repeat coroutine that is running now, so Update can swap
        /// coroutines when the other axis becomes dominant.
        /// </summary>
        public enum DirectionChanging
        {
            VERTICAL,
            HORIZONTAL
        }

        /// <summary>
        /// Chair sleep cap in hours: GetSmallestValue multiplies it by 6 to compare it in
        /// ten-minute steps, and the warning text prints it followed by the word for hours.
        /// </summary>
        [SerializeField]
        float maxSleepTimeOnChair;
        /// <summary>
        /// Only CHAIR adds the chair cap in GetSmallestValue; the four-argument ActivatePanel
        /// overwrites this value.
        /// </summary>
        SleepingMode sleepingMode = SleepingMode.BED;

        /// <summary>
        /// Filled in by Init from a component on the same GameObject.
        /// </summary>
        public Evlemex.OccupyMars.UI.ChangePanel.ChangePanel timePanel;
        [Header("Time texts")]
        [SerializeField]
        private TextMeshProUGUI currentHour;
        [SerializeField]
        private TextMeshProUGUI chosenHour;
        [SerializeField]
        private TextMeshProUGUI maxSleepHour;

        /// <summary>
        /// Absolute wake time (hour of day, minute). Most paths keep the minute on a ten-minute
        /// mark, but HasLowVitals copies the current minute and the forced-quest path sums minutes
        /// as they are.
        /// </summary>
        int chosenHourToWakeUp;
        int chosenMinutesToWakeUp;

        /// <summary>
        /// Latest allowed wake time, set by CountToHoursAndMinutes and copied into the chosen time
        /// whenever the clamp fires.
        /// </summary>
        int maxHourToWakeUp;
        int maxMinutesToWakeUp;

        /// <summary>
        /// Longest allowed sleep as a duration. AdjustChosenHourIsBiggerThanMax compares it
        /// directly with the slider value, which is also a duration from now.
        /// </summary>
        int wantedSleepHours;
        int wantedSleepMinutes;

        /// <summary>
        /// Sleep allowance in ten-minute steps. Zero means the player may not sleep:
        /// activateEnumerator then leaves the controls disabled.
        /// </summary>
        int smallestNeedsValue;

        /// <summary>
        /// Length of the last sleep in minutes, as reported by the force-update controller in
        /// FallASleep.
        /// </summary>
        public int SleptMinutes { get; private set; }

        HelmetGUI helmetGUI;

        [Header("Slider references")]
        [SerializeField]
        Slider timeSlider;
        [SerializeField]
        float timeSliderSpeedParameterHorizontal;
        [SerializeField]
        float timeSliderSpeedParameterVertical;

        /// <summary>
        /// Current game time as fractional hours, for example 14.5 at 14:30. Adding it to the
        /// slider value gives back the absolute wake time.
        /// </summary>
        float sliderAdjustValue;
        public float SliderAdjustValue => sliderAdjustValue;

        /// <summary>
        /// Null when no axis coroutine is running; each coroutine resets it to null when its axis
        /// returns inside the 0.2 dead zone.
        /// </summary>
        Coroutine actualChangingCor;
        DirectionChanging actualDirection;

        /// <summary>
        /// Dial rotation in degrees for the current time. With a maxValue of 24 and a time of 6:00
        /// this gives 90, and the slider is turned by -90 around z.
        /// </summary>
        float arcAdjustValue;

        [Header("Buttons references")]
        [SerializeField]
        Button sleepButton;
        [SerializeField]
        Button addHourButton;
        [SerializeField]
        Button removeHourButton;
        [SerializeField]
        ClockFaceScript clockFaceScript;

        [Header("Blinking elements")]
        [SerializeField]
        TextMeshProUGUI maxText;
        [SerializeField]
        Color basicMaxTextColor;
        [SerializeField]
        TextMeshProUGUI needsInfo;

        [Header("Needs bools")]
        bool toFewOxygen;
        bool toFewHunger;
        bool toFewThirst;
        bool toManyToSleepOnChair;

        /// <summary>
        /// Used both as the low-vitals threshold (a stat at or below 11 blocks sleep) and as the
        /// minute offset for snapping on the first horizontal step.
        /// </summary>
        const int STAT_BORDER = 11;

        /// <summary>
        /// Raised only by the four-argument ActivatePanel, after the limit and text are set;
        /// OnPanelDisabled is raised from OnDisable.
        /// </summary>
        public event Action OnPanelEnabled;
        public event Action OnPanelDisabled;

        /// <summary>
        /// Publishes this panel through GameControllerSecond and subscribes the clock text to the
        /// timer's ten-minute and forced-end events. OnDestroy removes those same two handlers. The
        /// warning text starts hidden.
        /// </summary>
        public void Init()
        {
            GameControllerSecond.TimerPanel = this;
            timePanel = GetComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>();

            MainTimeControler.after10MinuteUpdateEvent += OnChangeMinute;
            MainTimeControler.forceOnEndEvent += OnChangeMinute;
            SetInfoTextTransparent();
        }

        private void OnDestroy()
        {
            MainTimeControler.after10MinuteUpdateEvent -= OnChangeMinute;
            MainTimeControler.forceOnEndEvent -= OnChangeMinute;

        }

        /// <summary>
        /// Also refreshes the clock text whenever the helmet GUI's hour value changes.
        /// </summary>
        void Start()
        {
            helmetGUI = UltimateSurvivalMod.GameControllerSecond.helmetGUI;
            helmetGUI.hourValue.AddChangeListener(OnChangeMinute);
        }

        /// <summary>
        /// Each time the panel is shown, the proposed wake time is reset and the clock text is
        /// refreshed.
        /// </summary>
        void OnEnable()
        {
            SetHourInit();
            OnChangeMinute();
        }

        /// <summary>
        /// Proposes a wake time about one hour ahead, rounded up to the next ten-minute mark.
        /// Example: at 14:37 the hour is 15 and the minutes are 30 + 10 = 40, giving 15:40. At
        /// 14:55 the minutes reach 60, which rolls over to 16:00. The slider first receives the
        /// absolute time, and RotateSlider then subtracts the current time from it.
        /// </summary>
        public void SetHourInit()
        {
            chosenHourToWakeUp = UniStorm.UniStormSystem.Instance.Hour + 1;
            chosenMinutesToWakeUp = (UniStorm.UniStormSystem.Instance.Minute - UniStorm.UniStormSystem.Instance.Minute % 10) + 10;
            if (chosenMinutesToWakeUp % 10 != 0)
            {
                chosenMinutesToWakeUp -= chosenMinutesToWakeUp % 10;
            }
            if (chosenMinutesToWakeUp == 60)
            {
                chosenHourToWakeUp++;
                chosenMinutesToWakeUp = 0;
            }
            // A wake hour of 24 or more (always the case at hour 23) needs the midnight wrap, so
            // the value is built by SetInitHourAfterMidnight instead.
            if (chosenHourToWakeUp >= 24)
            {
                SetInitHourAfterMidnight();
                return;
            }
            timeSlider.value = chosenHourToWakeUp + (chosenMinutesToWakeUp / 60f);
            RotateSlider();
            SetTimeText();
        }

        /// <summary>
        /// Handles a proposed wake time past midnight. Example: at 23:45 SetHourInit gives 24:50.
        /// The adjust value is 23.75, so the slider gets 1.083. SetHourFromSlider sees that 24.833
        /// is at or past 24, wraps it and shows 00:50. RotateSlider runs first so that
        /// SliderAdjustValue is current, and its change to the value is then overwritten.
        /// </summary>
        public void SetInitHourAfterMidnight()
        {
            RotateSlider();
            float initedSlider = chosenHourToWakeUp + (chosenMinutesToWakeUp / 60f);
            timeSlider.value = initedSlider - SliderAdjustValue;
            SetHourFromSlider();
        }

        /// <summary>
        /// Sets SliderAdjustValue from the current time, rotates the dial so its zero faces the
        /// current time, and moves the slider value by the adjust value. During hour 23 a different
        /// formula applies, but both setup callers overwrite the value afterwards at that hour.
        /// </summary>
        public void RotateSlider()
        {
            float hour = UniStorm.UniStormSystem.Instance.Hour;
            float minute = UniStorm.UniStormSystem.Instance.Minute;
            sliderAdjustValue = hour + (minute / 60f);

            arcAdjustValue = sliderAdjustValue * 360f / timeSlider.maxValue;
            timeSlider.transform.localRotation = Quaternion.Euler(0, 0, arcAdjustValue * -1);
            if ((hour + 1) >= 24)
                timeSlider.value += (timeSlider.value - sliderAdjustValue);
            else timeSlider.value -= sliderAdjustValue;
        }

        /// <summary>
        /// Zero-pads both parts, so hour 7 and minute 0 show as 07:00.
        /// </summary>
        public void SetTimeText()
        {
            chosenHour.text = chosenHourToWakeUp.ToString("D2") + ":" + chosenMinutesToWakeUp.ToString("D2");
        }

        /// <summary>
        /// Gamepad handling: an axis beyond 0.2 starts the matching repeat coroutine. If the other
        /// axis becomes dominant, the running coroutine is replaced. If the same axis is still
        /// dominant, the running one is left alone. With no axis held, submit from a joystick goes
        /// to sleep, but only while the panel's CanvasGroup is fully visible.
        /// </summary>
        void Update()
        {
            if (Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.vertical) > 0.2f || Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.horizontal) > 0.2f)
            {
                if (Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.vertical) > Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.horizontal))
                    
                {

                    if (actualChangingCor == null)
                    {
                        actualChangingCor = StartCoroutine(changingEnumeratorVertical());
                        actualDirection = DirectionChanging.VERTICAL;
                        return;
                    }
                    if (actualDirection == DirectionChanging.HORIZONTAL)
                    {
                        StopCoroutine(actualChangingCor);
                        actualChangingCor = StartCoroutine(changingEnumeratorVertical());
                        actualDirection = DirectionChanging.VERTICAL;
                        return;
                    }
                }
                else
                {
                    if (actualChangingCor == null)
                    {
                        actualChangingCor = StartCoroutine(changingEnumeratorHorizontal());
                        actualDirection = DirectionChanging.HORIZONTAL;
                        return;
                    }
                    if (actualDirection == DirectionChanging.VERTICAL)
                    {
                        StopCoroutine(actualChangingCor);
                        actualChangingCor = StartCoroutine(changingEnumeratorHorizontal());
                        actualDirection = DirectionChanging.HORIZONTAL;
                        return;
                    }
                }
            }
            else if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick && GameControllerSecond.RewiredInput.inputVarUI.submit && GetComponent<CanvasGroup>().alpha == 1f)
            {
                FallASleep();
            }
        }

        /// <summary>
        /// Key-repeat stepping: one step on the first frame, then nine idle frames, then a step
        /// every frame. numberFrames is never reset inside the loop. The step is the vertical axis
        /// times timeSliderSpeedParameterVertical, so a light tilt moves more slowly. Values past
        /// maxValue wrap down by maxValue, and values below minValue wrap up by adding maxValue.
        /// With a maxValue of 24, a value of -0.5 becomes 23.5, which the clamp then pulls back to
        /// the sleep limit when that limit is shorter.
        /// </summary>
        IEnumerator changingEnumeratorVertical()
        {
            bool firstFrame = true;
            int numberFrames = 0;
            while (Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.vertical) > 0.2f)
            {
                if (firstFrame || numberFrames > 8)
                {
                    firstFrame = false;

                    float newSliderValue = timeSlider.value + GameControllerSecond.RewiredInput.inputVarUI.vertical * timeSliderSpeedParameterVertical;

                    if (newSliderValue > timeSlider.maxValue)
                        timeSlider.value = newSliderValue - timeSlider.maxValue;
                    else if (newSliderValue > (timeSlider.maxValue - SliderAdjustValue))
                    {
                        if (SliderAdjustValue == 0)
                        {
                            timeSlider.value = newSliderValue - timeSlider.maxValue;
                            chosenHourToWakeUp = (int)timeSlider.minValue;
                        }
                        else
                        {
                            timeSlider.value = newSliderValue;
                            chosenHourToWakeUp = (int)timeSlider.minValue;
                        }
                    }
                    else if (newSliderValue < timeSlider.minValue)
                    {
                        if (newSliderValue < timeSlider.maxValue - sliderAdjustValue)
                        {
                            if (newSliderValue + 10f / 60f > timeSlider.maxValue - sliderAdjustValue)
                            {
                                timeSlider.value = newSliderValue;
                                chosenHourToWakeUp = (int)timeSlider.maxValue - 1;
                                chosenMinutesToWakeUp = 50;
                            }
                            else
                            {
                                timeSlider.value = timeSlider.maxValue + newSliderValue;
                            }
                        }
                        else
                        {
                            timeSlider.value = timeSlider.maxValue + newSliderValue;
                        }
                    }
                    else
                        timeSlider.value = newSliderValue;

                    // Recomputes the wake hour and minute from the slider. Any hour assigned in
                    // the branches above is replaced here.
                    SetHourFromSlider();
                }
                else
                    ++numberFrames;
                yield return null;
            }
            actualChangingCor = null;
        }

        /// <summary>
        /// Works like the vertical coroutine, but on the first frame it pushes the value into the
        /// next or previous ten-minute slot. Example: from :30, a right step that lands on :33 adds
        /// (11 - 3) minutes to reach :41, and SetHourFromSlider floors that to :40. A left step
        /// from :30 to :27 subtracts 8 minutes to reach :19, which floors to :10.
        /// </summary>
        IEnumerator changingEnumeratorHorizontal()
        {
            bool firstFrame = true;
            int numberFrames = 0;
            while (Mathf.Abs(GameControllerSecond.RewiredInput.inputVarUI.horizontal) > 0.2f)
            {
                if (firstFrame || numberFrames > 8)
                {
                    float newSliderValue;
                    if (firstFrame)
                    {
                        firstFrame = false;
                        newSliderValue = timeSlider.value + GameControllerSecond.RewiredInput.inputVarUI.horizontal * timeSliderSpeedParameterHorizontal;
                        int newTime = Mathf.RoundToInt((newSliderValue % 1) * 60);
                        int oldTime = Mathf.RoundToInt((timeSlider.value % 1) * 60);
                        if (newTime / 10 == oldTime / 10 && newTime % 10 != 0)
                        {
                            if (GameControllerSecond.RewiredInput.inputVarUI.horizontal > 0)
                                newSliderValue += (STAT_BORDER - (newTime % 10)) / 60f;
                            else newSliderValue -= ((newTime % 10) + 1f) / 60f;
                        }
                    }
                    else
                        newSliderValue = timeSlider.value + GameControllerSecond.RewiredInput.inputVarUI.horizontal * timeSliderSpeedParameterHorizontal;

                    if (newSliderValue > timeSlider.maxValue)
                        timeSlider.value = newSliderValue - timeSlider.maxValue;
                    else if (newSliderValue > (timeSlider.maxValue - SliderAdjustValue))
                    {
                        if (SliderAdjustValue == 0)
                        {
                            timeSlider.value = newSliderValue - timeSlider.maxValue;
                            chosenHourToWakeUp = (int)timeSlider.minValue;
                        }
                        else
                        {
                            timeSlider.value = newSliderValue;
                            chosenHourToWakeUp = (int)timeSlider.minValue;
                        }
                    }
                    else if (newSliderValue < timeSlider.minValue)
                    {
                        if (newSliderValue < timeSlider.maxValue - sliderAdjustValue)
                        {
                            if (newSliderValue + 10f / 60f > timeSlider.maxValue - sliderAdjustValue)
                            {
                                timeSlider.value = newSliderValue;
                                chosenHourToWakeUp = (int)timeSlider.maxValue - 1;
                                chosenMinutesToWakeUp = 50;
                            }
                            else
                            {
                                timeSlider.value = timeSlider.maxValue + newSliderValue;
                            }
                        }
                        else
                        {
                            timeSlider.value = timeSlider.maxValue + newSliderValue;
                        }
                    }
                    else
                        timeSlider.value = newSliderValue;

                    SetHourFromSlider();
                }
                else
                    ++numberFrames;
                yield return null;
            }
            actualChangingCor = null;
        }

        /// <summary>
        /// Turns the slider back into a clock time. Example: with an adjust value of 14.5 and a
        /// slider value of 2.2, the sum is 16.7. The minutes are round(42) = 42, floored to 40, and
        /// the hour is 16, giving 16:40. Rounding near a full hour can give 60 minutes, which rolls
        /// into the next hour.
        /// </summary>
        public void SetHourFromSlider()
        {
            float time = (timeSlider.value + SliderAdjustValue) % 1;
            chosenMinutesToWakeUp = Mathf.RoundToInt(time * 60);
            if (chosenMinutesToWakeUp % 10 != 0)
            {
                chosenMinutesToWakeUp -= chosenMinutesToWakeUp % 10;
            }

            // A sum at or past maxValue has crossed midnight and is wrapped back.
            if ((timeSlider.value + SliderAdjustValue) >= timeSlider.maxValue)
                chosenHourToWakeUp = (int)(timeSlider.value + SliderAdjustValue - timeSlider.maxValue);
            else chosenHourToWakeUp = (int)(timeSlider.value + SliderAdjustValue);
            if (chosenMinutesToWakeUp == 60)
            {
                chosenMinutesToWakeUp = 0;
                chosenHourToWakeUp++;
            }
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
        }

        /// <summary>
        /// Clamps to the sleep limit. Because the slider value is the sleep duration, a value at or
        /// past wantedSleepHours plus wantedSleepMinutes replaces the chosen time with the max wake
        /// time. It also sets the slider to the limit, fills in the warning text and starts the
        /// blink. Example: a limit of 5 h 20 gives 5.333, so a slider value of 5.5 is pulled back
        /// to it.
        /// </summary>
        public void AdjustChosenHourIsBiggerThanMax()
        {
            float maxSliderSleepValue = wantedSleepHours + wantedSleepMinutes / 60f;
            if (timeSlider.value >= maxSliderSleepValue)
            {
                chosenMinutesToWakeUp = maxMinutesToWakeUp;
                chosenHourToWakeUp = maxHourToWakeUp;
                timeSlider.value = maxSliderSleepValue;
                SetInfoAboutUnsatedNeeds();
                BlinkTextWhenWrongHoursChosenTween();
            }
        }

        /// <summary>
        /// Kills earlier tweens on the two time texts and resets their colours instantly. It then
        /// fades all three texts to red and back in 6 yoyo loops of 0.33 s, about 2 s, ending on
        /// the start colour. SetUpdate(true) runs the tweens on unscaled time, so they play even
        /// with a time scale of 0. The warning hides again when its own tween completes.
        /// </summary>
        public void BlinkTextWhenWrongHoursChosenTween()
        {
            maxSleepHour.DOKill();
            maxText.DOKill();
            needsInfo.alpha = 1;

            maxSleepHour.DOColor(Color.white, 0f).SetUpdate(true);
            maxText.DOColor(basicMaxTextColor, 0f).SetUpdate(true);
            needsInfo.DOColor(basicMaxTextColor, 0f).SetUpdate(true);

            maxSleepHour.DOColor(Color.red, 0.33f).SetLoops(6, LoopType.Yoyo).SetUpdate(true);
            maxText.DOColor(Color.red, 0.33f).SetLoops(6, LoopType.Yoyo).SetUpdate(true);
            needsInfo.DOColor(Color.red, 0.33f).SetLoops(6, LoopType.Yoyo).SetUpdate(true).OnComplete(SetInfoTextTransparent);
        }

        public void SetInfoTextTransparent()
        {
            needsInfo.alpha = 0;
        }

        /// <summary>
        /// Adds ten minutes. Reaching 60 moves to the next hour at :00. The absolute time is
        /// converted back to a slider value relative to now. Example: with an adjust value of 14.5,
        /// 16:40 becomes 16:50 and the slider becomes 2.333.
        /// </summary>
        public void AddTimeButton()
        {
            int stat = chosenMinutesToWakeUp + 10;
            if (stat >= 60)
            {
                if (stat == 60)
                {
                    chosenHourToWakeUp++;
                    chosenMinutesToWakeUp = 0;
                }
            }
            else chosenMinutesToWakeUp = stat;
            float addTime = chosenMinutesToWakeUp / 60f;
            float newTime = chosenHourToWakeUp + addTime - SliderAdjustValue;

            // Only a wake time of 24:00 or later reaches this branch; the hour is set back to
            // minValue. Example: with an adjust value of 14.5, 23:50 plus ten minutes gives
            // exactly 9.5.
            if (newTime >= (timeSlider.maxValue - SliderAdjustValue))
            {
                if (SliderAdjustValue == 0)
                {
                    timeSlider.value = newTime - timeSlider.maxValue;
                    chosenHourToWakeUp = (int)timeSlider.minValue;
                }
                else
                {
                    timeSlider.value = newTime;
                    chosenHourToWakeUp = (int)timeSlider.minValue;
                }
            }
            else if (newTime < timeSlider.minValue)
            {
                timeSlider.value = timeSlider.maxValue + newTime;
            }
            else
                timeSlider.value = newTime;
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
        }

        /// <summary>
        /// Subtracts ten minutes. Going below :00 moves to the previous hour at :50, and an hour
        /// below minValue wraps to the last hour of the day. The slider is then updated with the
        /// same wrap rules as the axis coroutines, and the result is clamped.
        /// </summary>
        public void SubstractTimeButton()
        {
            int stat = chosenMinutesToWakeUp - 10;
            if (stat <= 0)
            {
                if (stat < 0)
                {
                    chosenHourToWakeUp--;
                    chosenMinutesToWakeUp = 50;
                    if (chosenHourToWakeUp < timeSlider.minValue)
                    {
                        chosenHourToWakeUp = (int)timeSlider.maxValue - 1;
                    }
                }
                else chosenMinutesToWakeUp = 0;
            }
            else chosenMinutesToWakeUp = stat;
            float addTime = chosenMinutesToWakeUp / 60f;
            float newTime = chosenHourToWakeUp + addTime - SliderAdjustValue;

            if (sliderAdjustValue == 0)
            {
                if (newTime < timeSlider.minValue)
                {
                    timeSlider.value = timeSlider.maxValue + newTime;
                    chosenHourToWakeUp = (int)timeSlider.maxValue - 1;
                    chosenMinutesToWakeUp = 50;
                }
            }
            else if (newTime < timeSlider.minValue)
            {
                if (newTime < timeSlider.maxValue - sliderAdjustValue)
                {
                    if (newTime + 10f / 60f > timeSlider.maxValue - sliderAdjustValue)
                    {
                        timeSlider.value = newTime;
                        chosenHourToWakeUp = (int)timeSlider.maxValue - 1;
                        chosenMinutesToWakeUp = 50;
                    }
                    else
                    {
                        timeSlider.value = timeSlider.maxValue + newTime;
                    }
                }
                else
                {
                    timeSlider.value = timeSlider.maxValue + newTime;
                }
            }
            else
                timeSlider.value = newTime;
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
        }

        /// <summary>
        /// Steps the wake hour forward by one, modulo maxValue, so 23 becomes 0, then rebuilds the
        /// relative slider value. Example: at 14:30, going from 23:40 to 00:40 gives 0.667 - 14.5 =
        /// -13.833, which wraps to 10.167.
        /// </summary>
        public void AddTimeHourButton()
        {
            int oldHour = chosenHourToWakeUp;
            chosenHourToWakeUp = (oldHour + 1) % (int)timeSlider.maxValue;
            float newTime = chosenHourToWakeUp + chosenMinutesToWakeUp / 60f - SliderAdjustValue;
            if (newTime < timeSlider.minValue)
                newTime += timeSlider.maxValue;
            if (newTime > timeSlider.maxValue)
            {
                timeSlider.value = newTime - timeSlider.maxValue;
                chosenHourToWakeUp = (int)timeSlider.minValue;
            }
            else
                timeSlider.value = newTime;
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
        }

        /// <summary>
        /// Steps the wake hour back by one with a wrap, so 0 becomes maxValue - 1. A negative
        /// relative value is wrapped forward by maxValue.
        /// </summary>
        public void SubstractHourTimeButton()
        {
            int oldHour = chosenHourToWakeUp;
            chosenHourToWakeUp = (oldHour - 1 + (int)timeSlider.maxValue) % (int)timeSlider.maxValue;
            float newTime = chosenHourToWakeUp + chosenMinutesToWakeUp / 60f - SliderAdjustValue;
            if (newTime < timeSlider.minValue)
            {
                timeSlider.value = timeSlider.maxValue + newTime;
            }
            else
                timeSlider.value = newTime;
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
        }

        /// <summary>
        /// Unlike the step buttons, this writes the absolute time to the slider without subtracting
        /// SliderAdjustValue, and it skips the sleep-limit clamp.
        /// </summary>
        public void SetHourToWakeUp(int hour, int minutes)
        {
            chosenHourToWakeUp = hour;
            chosenMinutesToWakeUp = minutes;
            float minutesInfloat = chosenMinutesToWakeUp / 60f;
            timeSlider.value = chosenHourToWakeUp + minutesInfloat;
            SetTimeText();
        }

        /// <summary>
        /// If the day cycle refuses sleep, its message is shown and the touchscreen is hidden.
        /// Otherwise the force-update controller is given the wake time first, and its duration in
        /// minutes is stored in SleptMinutes before GoToSleep is called.
        /// </summary>
        public void FallASleep()
        {
            if (!PlayerDayCycle.Instance.CanSleep)
            {
                PlayerDayCycle.Instance.ShowSleepMassage();
                PlayerTouchscreen.Instance.Hide();
                return;
            }
            GameControllerSecond.Instance.forceUpdateController.calculateHowManyTimes(chosenHourToWakeUp, chosenMinutesToWakeUp);
            int minutesDuration = GameControllerSecond.Instance.forceUpdateController.getTargetDurationMin();
            SleptMinutes = minutesDuration;

            PlayerDayCycle.Instance.GoToSleep(chosenHourToWakeUp, chosenMinutesToWakeUp);
        }

        /// <summary>
        /// Opens the panel without changing sleepingMode or recomputing the sleep limit, so the
        /// previous smallestNeedsValue decides whether the controls are enabled.
        /// </summary>
        public void ActivatePanel(bool questForceSleep, int questForceHoursSleep, int questForceHoursMinutes)
        {
            StartCoroutine(activateEnumerator(questForceSleep, questForceHoursSleep, questForceHoursMinutes));
        }

        /// <summary>
        /// activateEnumerator yields one frame before its body runs, so the limit computed here is
        /// in place when it checks smallestNeedsValue. The allowance in ten-minute steps is
        /// multiplied by 10 to get minutes before the wake time is clamped.
        /// </summary>
        public void ActivatePanel(SleepingMode sleepingMode, bool questForceSleep, int questForceHoursSleep, int questForceHoursMinutes)
        {
            this.sleepingMode = sleepingMode;
            StartCoroutine(activateEnumerator(questForceSleep, questForceHoursSleep, questForceHoursMinutes));
            CountMaxSleepTime();
            CountToHoursAndMinutes(smallestNeedsValue * 10);
            AdjustChosenHourIsBiggerThanMax();
            SetTimeText();
            OnPanelEnabled?.Invoke();
        }

        /// <summary>
        /// After one frame this switches the touchscreen to the Time group and clears the first
        /// crosshair message. A forced quest sleep locks the controls and sets the wake time to now
        /// plus the given duration, carrying minutes into hours. Example: 22:50 plus 3 h 20 gives
        /// 70 minutes, so the result is 02:10, shown without padding as 2:10. It then polls every 2
        /// real seconds until the touchscreen can change, and sleeps.
        /// </summary>
        public IEnumerator activateEnumerator(bool questForceSleep = false, int questForceHoursSleep = 0, int questForceMinutesSleep = 0)
        {
            yield return null;
            PlayerTouchscreen.Instance.PipboyChangePanelGroup.EnableGroup("Time");
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
            if (questForceSleep)
            {
                DeactivatePossibilityToSleep();
                clockFaceScript.enabled = false;
                UniStormSystem uss = GameControllerSecond.unistorm;
                chosenHourToWakeUp = (uss.Hour + questForceHoursSleep + (uss.Minute + questForceMinutesSleep) / 60) % 24;
                chosenMinutesToWakeUp = (uss.Minute + questForceMinutesSleep) % 60;
                chosenHour.text = chosenHourToWakeUp.ToString() + ":" + chosenMinutesToWakeUp.ToString();
                while (!PlayerTouchscreen.Instance.canChange)
                    yield return new WaitForSecondsRealtime(2);
                FallASleep();
                yield break;
            }
            // A zero allowance, from low vitals or no positive needs value, keeps the controls
            // disabled.
            if (smallestNeedsValue == 0)
                yield break;
            sleepButton.interactable = true;
            addHourButton.interactable = true;
            removeHourButton.interactable = true;
            timeSlider.interactable = true;
            clockFaceScript.enabled = true;
        }

        /// <summary>
        /// A slider value of 0 means a wake time equal to the current time, given the offset from
        /// now.
        /// </summary>
        void DeactivatePossibilityToSleep()
        {
            sleepButton.interactable = false;
            addHourButton.interactable = false;
            removeHourButton.interactable = false;
            timeSlider.value = 0;
            timeSlider.interactable = false;
        }

        /// <summary>
        /// Low vitals end this early, with smallestNeedsValue already set to 0. Otherwise the
        /// allowance is the smallest positive of the oxygen, hunger and thirst allowances (oxygen
        /// queried with 10), each truncated to int.
        /// </summary>
        public void CountMaxSleepTime()
        {
            PlayerVitals playerVitals = GameController.LocalPlayer.GetComponent<PlayerVitals>();
            if (HasLowVitals(playerVitals))
                return;

            int maxOxygen = (int)PlayerOxygenUsage.Instance.maxChangeOxygen(10);
            int maxHunger = (int)playerVitals.maxChangeHunger();
            int maxThirst = (int)playerVitals.maxChangeThirst();
            smallestNeedsValue = GetSmallestValue(maxOxygen, maxHunger, maxThirst);
        }

        /// <summary>
        /// Blocks sleep when hunger, thirst or the oxygen allowance is at or below 11. Later checks
        /// overwrite the flags, so oxygen wins over thirst, and thirst over hunger. The clamp runs
        /// before the slider is zeroed, so it uses the slider value and limit left from earlier.
        /// The wake minute then becomes the current minute.
        /// </summary>
        bool HasLowVitals(PlayerVitals pVitals)
        {
            if (pVitals.Player.Hunger.Get() <= STAT_BORDER || pVitals.Player.Thirst.Get() <= STAT_BORDER || PlayerOxygenUsage.Instance.maxChangeOxygen(10) <= STAT_BORDER)
            {
                if (pVitals.Player.Hunger.Get() <= STAT_BORDER)
                {
                    toFewThirst = false;
                    toFewHunger = true;
                    toFewOxygen = false;
                }
                if (pVitals.Player.Thirst.Get() <= STAT_BORDER)
                {
                    toFewThirst = true;
                    toFewHunger = false;
                    toFewOxygen = false;
                }
                if (PlayerOxygenUsage.Instance.maxChangeOxygen(10) <= STAT_BORDER)
                {
                    toFewThirst = false;
                    toFewHunger = false;
                    toFewOxygen = true;
                }
                AdjustChosenHourIsBiggerThanMax();
                chosenMinutesToWakeUp = UniStorm.UniStormSystem.Instance.Minute;
                SetTimeText();
                smallestNeedsValue = 0;
                DeactivatePossibilityToSleep();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from 0 and takes oxygen only when it is positive. Hunger and thirst replace the
        /// minimum only when they are positive and smaller. So a non-positive oxygen value always
        /// gives 0. Example: oxygen 40, hunger 25 and thirst 30 give 25, with the hunger flag set.
        /// </summary>
        public int GetSmallestValue(int maxOxygen, int maxHunger, int maxThirst)
        {
            int min = 0;
            if (maxOxygen > 0)
            {
                min = maxOxygen;
                toManyToSleepOnChair = false;
                toFewThirst = false;
                toFewHunger = false;
                toFewOxygen = true;
            }
            if (maxHunger < min && maxHunger > 0)
            {
                min = maxHunger;
                toManyToSleepOnChair = false;
                toFewThirst = false;
                toFewHunger = true;
                toFewOxygen = false;
            }
            if (maxThirst < min && maxThirst > 0)
            {
                min = maxThirst;
                toManyToSleepOnChair = true;
                toFewThirst = true;
                toFewHunger = false;
                toFewOxygen = false;
            }
            // The chair cap applies only when it is smaller: 2 hours gives 12 steps, less than 25.
            // The cast truncates the hours before multiplying, so 2.5 hours also gives 12 here.
            if (sleepingMode == SleepingMode.CHAIR && maxSleepTimeOnChair * 6f < min)
            {
                min = (int)maxSleepTimeOnChair * 6;
                toManyToSleepOnChair = true;
                toFewThirst = false;
                toFewHunger = false;
                toFewOxygen = false;
            }
            return min;
        }

        /// <summary>
        /// Shows at most one warning, checked in the order oxygen, hunger, thirst, then the chair
        /// limit with its hour count. With no flag set the text is empty.
        /// </summary>
        public void SetInfoAboutUnsatedNeeds()
        {
            string text = "";
            if (toFewOxygen)
                text = Language.Get(KeyTranslation.SleepWarningOxygen);
            else if (toFewHunger)
                text = Language.Get(KeyTranslation.SleepWarningFood);
            else if (toFewThirst)
                text = Language.Get(KeyTranslation.SleepWarningWater);
            else if (toManyToSleepOnChair)
                text = Language.Get(KeyTranslation.SleepWarningHours) + " " + maxSleepTimeOnChair + " " + Language.Get(KeyTranslation.Hours).ToLower();

            needsInfo.text = text;
        }

        /// <summary>
        /// Splits the allowance into hours and minutes and adds it to the current time to get the
        /// latest wake time. Example: at 22:50, 250 minutes is 4 h 10; the minutes reach 60 and
        /// roll into the hour, and 27 wraps to 3, giving 03:00.
        /// </summary>
        public void CountToHoursAndMinutes(int minutesDuration)
        {
            wantedSleepMinutes = minutesDuration % 60;
            wantedSleepHours = (minutesDuration - wantedSleepMinutes) / 60;

            maxMinutesToWakeUp = GameControllerSecond.unistorm.Minute + wantedSleepMinutes;

            // A day or more is capped at ten minutes before the current time: 14:30 gives 14:20,
            // and 00:05 gives 23:55.
            if (wantedSleepHours >= 24)
            {
                if (GameControllerSecond.unistorm.Minute < 10)
                {
                    if (GameControllerSecond.unistorm.Hour == 0)
                        maxHourToWakeUp = 23;
                    else maxHourToWakeUp = GameControllerSecond.unistorm.Hour - 1;
                    maxMinutesToWakeUp = 50 + GameControllerSecond.unistorm.Minute;
                }
                else
                {
                    maxHourToWakeUp = GameControllerSecond.unistorm.Hour;
                    maxMinutesToWakeUp = GameControllerSecond.unistorm.Minute - 10;
                }
            }
            else
            {
                maxHourToWakeUp = GameControllerSecond.unistorm.Hour + wantedSleepHours;
                if (maxMinutesToWakeUp >= 60)
                {
                    maxMinutesToWakeUp -= 60;
                    maxHourToWakeUp++;
                }
                if (maxHourToWakeUp >= 24)
                    maxHourToWakeUp -= 24;
            }



            maxSleepHour.text = maxHourToWakeUp.ToString("D2") + ":" + maxMinutesToWakeUp.ToString("D2");
        }

        public void DisablePanel()
        {
        }

        void OnDisable()
        {
            OnPanelDisabled?.Invoke();
        }

        /// <summary>
        /// Shows the current game clock, zero-padded. It is refreshed on enable, on the timer
        /// events and on helmet hour changes.
        /// </summary>
        void OnChangeMinute()
        {
            string hour = UniStorm.UniStormSystem.Instance.Hour.ToString("D2");
            string minutes = UniStorm.UniStormSystem.Instance.Minute.ToString("D2");
            currentHour.text = hour + ":" + minutes;
        }


    }
}
