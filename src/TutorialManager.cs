/*
 * Runs an on-screen tutorial character that walks the player through scripted steps along two
 * paths: a forced sequence (GameStart, then Tour, then Done) and optional single tutorials (track
 * editor, tour progress, track publish, garage). Stage, step and done flags are kept in
 * PlayerPrefs through static properties, so progress survives restarts; the instance fields
 * stageDone, closeTutorial and the customFunction callbacks carry state from one button press to
 * the next. A press goes to OnForcedTutorialButtonClicked or OnSingleTutorialButtonClicked, which
 * either finishes the text being typed or calls Progress*Tutorial, then Continue*Tutorial, then a
 * per-stage method that picks the pointer target and calls UpdateTutorialScreen. Once the last
 * step of the active list has been shown, stageDone becomes 1, and the next press advances the
 * forced stage or finishes the single tutorial. The step lists are built in OnLevelLoaded, and
 * only while the menu scene is current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using DG.Tweening;
using RaceCentral;
using Enums = RaceCentral.Enums;

/// <summary>
/// One object is kept alive across scene loads by Awake and is reached through the static instance
/// property.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public TutorialRaceHandler TutorialRaceHandler;
    /// <summary>
    /// PlayerPrefs stores ints, not bools, so the done and started flags are saved as these two
    /// values.
    /// </summary>
    private const int TRUE = 1;
    private const int FALSE = 0;

    /// <summary>
    /// OnSpeechToggle is raised with true only by PlaySoundUntil, and with false on close, on UI
    /// reset and on skip, so subscribers can receive false several times in a row.
    /// </summary>
    public delegate void SpeechToggle(bool value);
    public static event SpeechToggle OnSpeechToggle;

    /// <summary>
    /// These explicit numbers are what is saved under "TUTORIAL_STAGE"; renumbering them would
    /// change what existing saves mean. SetNextForcedStage moves GameStart to Tour and Tour to
    /// Done, and SetTutorialProgress sends Driving back to GameStart.
    /// </summary>
    public enum ForcedTutorialStages
    {
        NotStarted = 0,
        GameStart = 1,
        Tour = 2,
        Driving = 3,
        Garage = 4,
        Done = 5
    }

    /// <summary>
    /// Saved by ordinal under "TUTORIAL_SINGLE_STAGE", so reordering the members changes what
    /// stored values resolve to.
    /// </summary>
    public enum SingleTutorialStages
    {
        MyTracks,
        TrackEditor,
        TourProgress,
        TrackPublish,
        Garage,
        Done
    }

    //Private vars
    static TutorialManager _instance;
    /// <summary>
    /// On first access it finds a TutorialManager in the loaded scenes and caches it. Unity's
    /// overloaded null check makes a destroyed instance compare as null, so after
    /// FinishSingleTutorial destroys the object the next access searches again, and it returns null
    /// if none is found.
    /// </summary>
    public static TutorialManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialManager>();
            }
            return _instance;
        }
    }

    //Public vars    
    public GameObject TutorialCharacter;
    public GameObject Container;
    public GameObject TutorialButton;
    public GameObject Mask;
    public GameObject ContinueIndicator;
    public GameObject TapPointer;
    public GameObject IndicatorPointer;
    public Animator PointerAnimator;
    public Text TextField;
    /// <summary>
    /// True when the character or the indicator pointer is active, and false when there is no
    /// instance. The setter toggles only the character and reaches through instance without a null
    /// check.
    /// </summary>
    public static bool TutorialOpen
    {
        get
        {
            if (instance != null)
            {
                if (instance.TutorialCharacter.activeSelf || instance.IndicatorPointer.activeSelf)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        set
        {
            instance.TutorialCharacter.SetActive(value);
        }
    }

    /// <summary>
    /// Plain static stage fields, separate from the PlayerPrefs-backed CurrentForcedStage and
    /// CurrentSingleStage below; of the two, only CurrentSingleTutorialStage is assigned in this
    /// class, in FinishSingleTutorial.
    /// </summary>
    public static ForcedTutorialStages CurrentTutorialStage;
    public static SingleTutorialStages CurrentSingleTutorialStage;

    //Private vars
    static bool tutorialStepRunning;    
    /// <summary>
    /// Target for the pointer, written by each stage method before UpdateTutorialScreen runs. It is
    /// either an overlay-canvas position or a world point that is later converted with Camera.main,
    /// depending on the step's PointerOnOverlayCanvas. CloseTutorial and ResetTutorialUI set it
    /// back to zero.
    /// </summary>
    Vector3 _activePointerPosition;


    #region Canvases
    //Canvas Objects
    private CanvasGroup TopBarCanvas;
    private CanvasGroup PauseButtonCanvas;

    //Overlay objects
    private GameObject MenuButtonPanelDimmer;
    private GameObject TopBarDimmer;
    #endregion


    //Vector possitions
    Vector3 playbuttonPos;
    static int forcedTutorialStarted;
    static int forcedTutorialDone;
    static int cupTutorialDone;
    static int trackEditorDone;
    static int _myTracksDone;

    /// <summary>
    /// Makes GarageTutorial pick its random starting car only once for the lifetime of this object;
    /// a newly created manager starts again at false.
    /// </summary>
    bool IsCarRandomized = false;

    /// <summary>
    /// Run once, in order, by the close branch of ProgressForcedTutorial or ProgressSingleTutorial,
    /// then cleared; EmergencySave also clears them.
    /// </summary>
    Action customFunction;
    Action customFunction2;
    /// <summary>
    /// When a stage method sets this, the next progress call hides the tutorial instead of showing
    /// another step, and clears the flag again.
    /// </summary>
    bool closeTutorial = false;
    /// <summary>
    /// Holds 0 or 1. It is set to 1 once the last step of activeTutorialSteps has been shown, and
    /// the next progress call sets it back to 0 while it advances the forced stage or finishes the
    /// single tutorial.
    /// </summary>
    int stageDone = 0;

    #region Static Getters/Setters
    /// <summary>
    /// Each done flag reads and writes PlayerPrefs directly on every access and defaults to FALSE
    /// (0). The key strings do not share one prefix, so they must be kept exactly as they are for
    /// existing saves to be found.
    /// </summary>
    public static int MyTracksDone
    {
        get
        {
            int retval = PlayerPrefs.GetInt("KEY_TUTORIAL_MYTRACKS_DONE", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("KEY_TUTORIAL_MYTRACKS_DONE", value);
        }
    }

    public static int TourProgressDone
    {
        get
        {
            int retval = PlayerPrefs.GetInt("KEY_TUTORIAL_TOUR_PROGRESS_DONE", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("KEY_TUTORIAL_TOUR_PROGRESS_DONE", value);
        }
    }

    public static int TrackEditorDone
    {
        get
        {
            int retval = PlayerPrefs.GetInt("TUTORIAL_TRACKEDITOR_DONE", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_TRACKEDITOR_DONE", value);
        }
    }

    public static int GarageDone
    {
        get
        {
            int retval = PlayerPrefs.GetInt("KEY_TUTORIAL_GARAGE_DONE", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("KEY_TUTORIAL_GARAGE_DONE", value);
        }
    }

    public static int ForcedTutorialDone
    {
        get
        {
            int retval = PlayerPrefs.GetInt("TUTORIAL_DONE", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_DONE", value);
        }
    }

    public static int ForcedTutorialStarted
    {
        get
        {
            int retval = PlayerPrefs.GetInt("TUTORIAL_STARTED", FALSE);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_STARTED", value);
        }
    }

    /// <summary>
    /// An index into activeTutorialSteps, not a StepNumber. It is saved so that a restart resumes
    /// at the same position in the forced list.
    /// </summary>
    public static int ForcedStep
    {
        get
        {
            int retval = PlayerPrefs.GetInt("TUTORIAL_STEP", 0);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_STEP", value);
        }
    }

    /// <summary>
    /// Same as ForcedStep, for the single tutorials; GarageTutorial reads this index even when it
    /// runs as the forced Garage stage.
    /// </summary>
    public static int SingleStep
    {
        get
        {
            int retval = PlayerPrefs.GetInt("TUTORIAL_SINGLE_STEP", 0);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_SINGLE_STEP", value);
        }
    }

    /// <summary>
    /// The saved int is cast to the enum without a check, so an unexpected stored number becomes an
    /// unnamed value that no switch case below matches.
    /// </summary>
    public static ForcedTutorialStages CurrentForcedStage
    {
        get
        {
            ForcedTutorialStages retval = (ForcedTutorialStages)PlayerPrefs.GetInt("TUTORIAL_STAGE", 0);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_STAGE", (int)value);
        }
    }
    public static SingleTutorialStages CurrentSingleStage
    {
        get
        {
            SingleTutorialStages retval = (SingleTutorialStages)PlayerPrefs.GetInt("TUTORIAL_SINGLE_STAGE", 0);
            return retval;
        }
        set
        {
            PlayerPrefs.SetInt("TUTORIAL_SINGLE_STAGE", (int)value);
        }
    }
    /// <summary>
    /// An X scale of -1 mirrors an element horizontally; SwitchToLeftSide uses this to flip the
    /// speech container onto the left side.
    /// </summary>
    Vector2 RightSideScale = new Vector3(1f, 1f, 1f);
    Vector2 LeftSideScale = new Vector3(-1f, 1f, 1f);

    /// <summary>
    /// The anchors sit at the vertical middle of the right or left screen edge, and the matching
    /// pivots sit at the top corner on that same side.
    /// </summary>
    Vector2 RightAnchor = new Vector2(1f, 0.5f);
    Vector2 LeftAnchor = new Vector2(0f, 0.5f);

    Vector2 RightTopPivot = new Vector2(1f, 1f);
    Vector2 LeftTopPivot = new Vector2(0f, 1f);

    /// <summary>
    /// A -90 degree turn about Z makes the hand point sideways; UpdateTutorialScreen applies it to
    /// indicator steps marked HorizontalIndicator.
    /// </summary>
    Vector3 IndicatorRotationHorizontal = new Vector3(0f, 0f, -90f);
    #endregion

    /// <summary>
    /// The list that ForcedStep and SingleStep index into. Continue*Tutorial swaps it per stage,
    /// comparing lists by reference.
    /// </summary>
    List<TutorialStep> activeTutorialSteps = new List<TutorialStep>();
    #region Arrow Pointer stuff
    List<GameObject> PointerPositions;
    GameObject TurnLeftPos;
    GameObject TurnRightPos;
    #endregion

    #region TutorialSteps
    //List of steps
    public List<TutorialStep> GameStartSteps;
    /// <summary>
    /// OnLevelLoaded fills these with new lists each time the menu scene loads; in other scenes the
    /// previous lists stay in place because the object persists.
    /// </summary>
    public List<TutorialStep> TimeAttackSteps;
    public List<TutorialStep> GarageSteps;
    public List<TutorialStep> DrivingSteps;
    public List<TutorialStep> TrackEditorSteps;
    public List<TutorialStep> MyTracksSteps;
    public List<TutorialStep> TourProgressSteps;
    public List<TutorialStep> TrackPublishSteps;

    #region Stage1
    /// <summary>
    /// In each step definition, StepNumber is the value the per-stage switch reads, while the
    /// step's position in its list drives progress and the last-step check.
    /// </summary>
    TutorialStep GameStart1 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 1,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.GameStartStep1",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TimeAttack1 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 1,
        HasTapPointer = true,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        HorizontalIndicator = false,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TimeAttackStep1",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TimeAttack2 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 2,
        HasTapPointer = true,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        HorizontalIndicator = false,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TimeAttackStep2",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TimeAttack3 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 3,
        HasTapPointer = true,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        HorizontalIndicator = true,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TimeAttackStep3",
        PointerOnOverlayCanvas = false,
        UpsideDownIndicator = true
    };

    /// <summary>
    /// The Tour steps are shown through UpdateTutorialScreen with hasText false, so this text key
    /// is never read for this step.
    /// </summary>
    TutorialStep TimeAttack4 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 4,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        HorizontalIndicator = false,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TimeAttackStep3",
        PointerOnOverlayCanvas = false
    };

    /// <summary>
    /// A horizontal indicator aimed at one tier of the career progress bar; TourProgressTutorial
    /// sets its position.
    /// </summary>
    TutorialStep TourProgress1 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 1,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        PointerPos = Vector3.zero,
        HorizontalIndicator = true,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TourProgressStep1",
        PointerOnOverlayCanvas = false,
    };

    TutorialStep TourProgress2 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 2,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.TourProgressStep2",
        PointerOnOverlayCanvas = false
    };

    TutorialStep Garage1 = new TutorialStep()
    {
        ForcedStep = true,
        StepNumber = 1,
        HasTapPointer = true,
        HasIndicatorPointer = false,
        HorizontalIndicator = false,
        PointerPos = Vector3.zero,
        PointerIndex = 0,
        OnRightSide = false,
        Texts = "Tutorial.GarageStep1",
        PointerOnOverlayCanvas = false,
        UpsideDownIndicator=true
    };

    /// <summary>
    /// Non-forced steps; OnRightSide decides whether UpdateTutorialScreen places the character on
    /// the right side or the left side.
    /// </summary>
    TutorialStep TrackEditor1 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 1,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        OnRightSide = true,
        Texts = "Tutorial.TrackEditorStep1",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TrackEditor2 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 2,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        PointerPos = Vector3.zero,
        OnRightSide = true,
        Texts = "Tutorial.TrackEditorStep2",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TrackEditor3 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 3,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        HorizontalIndicator = true,
        PointerPos = Vector3.zero,
        OnRightSide = false,
        Texts = "Tutorial.TrackEditorStep3",
        PointerOnOverlayCanvas = false,
    };

    TutorialStep TrackEditor4 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 4,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        HorizontalIndicator = false,
        PointerPos = Vector3.zero,
        OnRightSide = true,
        Texts = "Tutorial.TrackEditorStep4",
        PointerOnOverlayCanvas = false,
    };

    /// <summary>
    /// HorizontalIndicator only takes effect when HasIndicatorPointer is true, so it changes
    /// nothing for this step.
    /// </summary>
    TutorialStep TrackEditor5 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 5,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        HorizontalIndicator = true,
        PointerPos = Vector3.zero,
        OnRightSide = true,
        Texts = "Tutorial.TrackEditorStep5",
        PointerOnOverlayCanvas = false,
    };

    TutorialStep TrackEditor6 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 6,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        HorizontalIndicator = true,
        PointerPos = Vector3.zero,
        OnRightSide = true,
        Texts = "Tutorial.TrackEditorStep6",
        PointerOnOverlayCanvas = false,
    };

    TutorialStep TrackEditor7 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 7,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        HorizontalIndicator = true,
        PointerPos = Vector3.zero,
        OnRightSide = false,
        Texts = "Tutorial.TrackEditorStep7",
        PointerOnOverlayCanvas = false
    };

    TutorialStep TrackPublish1 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 1,
        HasTapPointer = false,
        HasIndicatorPointer = false,
        HorizontalIndicator = false,
        PointerPos = Vector3.zero,
        OnRightSide = false,
        Texts = "Tutorial.TrackPublish1",
        PointerOnOverlayCanvas = false
    };

    /// <summary>
    /// Has StepNumber 2, so it is handled by case 2 of TrackPublishTutorial. PointerOnOverlayCanvas
    /// makes the result-panel position be used without a camera conversion.
    /// </summary>
    TutorialStep TrackPublish3 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 2,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        HorizontalIndicator = false,
        PointerPos = Vector3.zero,
        OnRightSide = false,
        Texts = "Tutorial.TrackPublish3",
        PointerOnOverlayCanvas = true
    };

    TutorialStep TrackPublish4 = new TutorialStep()
    {
        ForcedStep = false,
        StepNumber = 3,
        HasTapPointer = false,
        HasIndicatorPointer = true,
        HorizontalIndicator = false,
        PointerPos = Vector3.zero,
        OnRightSide = false,
        Texts = "Tutorial.TrackPublish4",
        PointerOnOverlayCanvas = true
    };
    #endregion
    #endregion

    #region Start/End
    /// <summary>
    /// Subscribes to sceneLoaded so the steps and cached UI references are rebuilt on later loads;
    /// Init also runs the handler right away.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnLevelLoaded;
        Init();
    }

    /// <summary>
    /// Progress is loaded before the first OnLevelLoaded call, which is passed a default Scene; the
    /// handler ignores its arguments and switches on GameManager.CurrentScene.
    /// </summary>
    void Init()
    {
        LoadTutorialProgress();
        OnLevelLoaded(new Scene(), LoadSceneMode.Single);
    }

    /// <summary>
    /// Hides only the character; the container, pointer and button are left as they are.
    /// </summary>
    void ResetShit()
    {
        TutorialCharacter.SetActive(false);
    }

    /// <summary>
    /// Turns raycast blocking back on for the top bar after MyTracksTutorial step 1 turned it off.
    /// TopBarCanvas is only assigned when the menu scene loads.
    /// </summary>
    void ResetTrackEditorCanvases()
    {
        TopBarCanvas.blocksRaycasts = true;
    }

    /// <summary>
    /// In the menu scene the lists are created anew, so the reference check in Continue*Tutorial
    /// notices the change and switches to the new list on the next step. The play button position
    /// is cached once here and used later by TimeAttack step 3.
    /// </summary>
    void OnLevelLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        switch (GameManager.CurrentScene)
        {
            case Enums.Scene.MenuScene:
                GameStartSteps = new List<TutorialStep> { GameStart1 };
                TimeAttackSteps = new List<TutorialStep> { TimeAttack1, TimeAttack2, TimeAttack3, TimeAttack4 };
                GarageSteps = new List<TutorialStep> { Garage1 };
                TourProgressSteps = new List<TutorialStep> { TourProgress1, TourProgress2 };
                TrackEditorSteps = new List<TutorialStep> { TrackEditor1, TrackEditor2, TrackEditor3, TrackEditor4, TrackEditor5, TrackEditor6, TrackEditor7 };
                TrackPublishSteps = new List<TutorialStep> { TrackPublish1, TrackPublish3, TrackPublish4};

                TopBarCanvas = MenuNavigationUIManager.instance.TopBar.GetComponent<CanvasGroup>();
                playbuttonPos = UIManager.instance.GetMenu<RaceCentral.UI.CareerMenu>().GetDialog<RaceCentral.UI.RaceInfoDialog>().PlayButton.transform.position;
                break;
            case Enums.Scene.GameScene:
                break;
            case Enums.Scene.TrackEditorScene:
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Starts in forced mode; SetButtonListener, StartTutorial and StartSingleTutorial replace the
    /// handler later.
    /// </summary>
    void Start()
    {
        TutorialButton.GetComponent<Button>().onClick.AddListener(OnForcedTutorialButtonClicked);
    }

    #region Save
    public void SaveTutorial()
    {
        PlayerPrefs.SetInt("TUTORIAL_DONE", ForcedTutorialDone);
        PlayerPrefs.SetInt("TUTORIAL_STAGE", (int)CurrentForcedStage);
        PlayerPrefs.SetInt("TUTORIAL_STEP", ForcedStep);
    }

    /// <summary>
    /// All runtime listeners are removed first, so afterwards only the chosen handler answers the
    /// button.
    /// </summary>
    public void SetButtonListener(bool forced)
    {
        
        TutorialButton.GetComponent<Button>().onClick.RemoveAllListeners();
        if (forced == true)
        {
            TutorialButton.GetComponent<Button>().onClick.AddListener(OnForcedTutorialButtonClicked);
        }
        else
        {
            TutorialButton.GetComponent<Button>().onClick.AddListener(OnSingleTutorialButtonClicked);
        }
    }

    /// <summary>
    /// Clears the in-memory tutorial state and keeps the saved stages. NotStarted and GameStart
    /// rewind the step to 0, while Tour keeps its step. Garage calls SetTutorialProgress after
    /// stageDone has already been cleared, so no stage is advanced there. Driving and Done leave
    /// the step unchanged.
    /// </summary>
    public void EmergencySave()
    {
        PlayerPrefs.SetInt("TUTORIAL_STAGE", (int)CurrentForcedStage);
        PlayerPrefs.SetInt("TUTORIAL_SINGLE_STAGE", (int)CurrentSingleStage);
        stageDone = 0;
        switch (CurrentForcedStage)
        {
            case ForcedTutorialStages.NotStarted:
                ForcedStep = 0;
                break;
            case ForcedTutorialStages.GameStart:                
                ForcedStep = 0;
                break;
            case ForcedTutorialStages.Tour:
                break;
            case ForcedTutorialStages.Garage:
                SetTutorialProgress();
                break;
        }
        closeTutorial = false;
        customFunction = null;
        customFunction2 = null;
        tutorialStepRunning = false;
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Each value is read with a default of 0 and written back, so these keys exist in PlayerPrefs
    /// from then on.
    /// </summary>
    void LoadTutorialProgress()
    {
        SingleStep = PlayerPrefs.GetInt("TUTORIAL_SINGLE_STEP", 0);
        ForcedStep = PlayerPrefs.GetInt("TUTORIAL_STEP", 0);
        CurrentForcedStage = (ForcedTutorialStages)PlayerPrefs.GetInt("TUTORIAL_STAGE", 0);

    }

    /// <summary>
    /// Stopping the coroutines also cancels a TextCounter that is halfway through, so that step
    /// does not advance. Stage, step and stageDone are not changed here.
    /// </summary>
    public void CloseTutorial()
    {
        StopAllCoroutines();
        TutorialCharacter.SetActive(false);
        Container.SetActive(false);
        Mask.SetActive(false);
        TutorialButton.SetActive(false);
        TapPointer.SetActive(false);
        IndicatorPointer.SetActive(false);
        _activePointerPosition = Vector3.zero;
        TextField.text = "";
        TextField.DORewind();

        if (OnSpeechToggle != null)
        {
            OnSpeechToggle(false);
        }
    }

    /// <summary>
    /// Only the forced-tutorial keys are cleared; the single-tutorial stages and done flags keep
    /// their saved values.
    /// </summary>
    public void ResetTutorial()
    {
        ResetShit();
        PlayerPrefs.SetInt("TUTORIAL_DONE", 0);
        PlayerPrefs.SetInt("TUTORIAL_STAGE", 0);
        PlayerPrefs.SetInt("TUTORIAL_STARTED", 0);
        PlayerPrefs.SetInt("TUTORIAL_STEP", 0);
        TapPointer.SetActive(false);
        TextField.text = "";
        ContinueIndicator.SetActive(false);
        TutorialButton.SetActive(false);
        StopAllCoroutines();
        stageDone = 0;
    }

    /// <summary>
    /// Called at the start of every progress call. DOComplete followed by DOKill ends the endless
    /// yoyo tween from the previous pointer, and StopAllCoroutines ends any typing that is still
    /// running. The character and container stay visible.
    /// </summary>
    void ResetTutorialUI()
    {
        IndicatorPointer.transform.DOComplete();
        IndicatorPointer.transform.DOKill();
        IndicatorPointer.transform.rotation = new Quaternion(0, 0, 0, 0);
        IndicatorPointer.SetActive(false);
        _activePointerPosition = Vector3.zero;
        TutorialButton.SetActive(false);
        ContinueIndicator.SetActive(false);
        TapPointer.gameObject.SetActive(false);
        TextField.text = "";
        TextField.DORewind();
        StopAllCoroutines();

        if (OnSpeechToggle != null)
        {
            OnSpeechToggle(false);
        }
    }


    /// <summary>
    /// Jumps the forced list to a given index and clears any pending close or stage completion.
    /// </summary>
    public void ResetStep(int step)
    {        
        ForcedStep = step;
        closeTutorial = false;
        stageDone = 0;
    }
    #endregion

    #region Tutorial progress
    /// <summary>
    /// Rewires the button, puts the forced tutorial at GameStart step 0 and marks it as started,
    /// saves, and then loads the selected boss's map as the tutorial race, which leaves the current
    /// scene.
    /// </summary>
    void StartTutorial()
    {
        TutorialButton.GetComponent<Button>().onClick.RemoveAllListeners();
        TutorialButton.GetComponent<Button>().onClick.AddListener(OnForcedTutorialButtonClicked);
        CurrentForcedStage = ForcedTutorialStages.GameStart;
        ForcedStep = 0;
        ForcedTutorialStarted = TRUE;
        Container.SetActive(true);
        SaveTutorial();
        closeTutorial = false;
        StartTutorialTrackLevel(BossManager.Instance.SelectedBoss.BossMap);
    }

    /// <summary>
    /// The first step is shown at once through ProgressSingleTutorial. A closeTutorial or stageDone
    /// value left over from earlier is not cleared here, so that first call would close the
    /// tutorial or finish it instead of showing a step.
    /// </summary>
    public void StartSingleTutorial(SingleTutorialStages stageToStart)
    {
        TutorialButton.GetComponent<Button>().onClick.RemoveAllListeners();
        TutorialButton.GetComponent<Button>().onClick.AddListener(OnSingleTutorialButtonClicked);
        SingleStep = 0;
        CurrentSingleStage = stageToStart;
        ProgressSingleTutorial();
    }

    /// <summary>
    /// Each transition resets the step to 0. Tour marks the forced tutorial as done, records boss 0
    /// as beaten and saves the player data. Done hides the character and saves. NotStarted, Driving
    /// and Garage get only the step reset.
    /// </summary>
    public void SetNextForcedStage()
    {
        ForcedStep = 0;
        switch (CurrentForcedStage)
        {
            case ForcedTutorialStages.GameStart:
                CurrentForcedStage = ForcedTutorialStages.Tour;
				break;
            case ForcedTutorialStages.Tour:
                ForcedTutorialDone = TRUE;
				PlayerProgression.BeatedBosses.Add(0); // Beating time attack 1 manually

                CurrentForcedStage = ForcedTutorialStages.Done;
                RaceCentral.System.DataUtils.SavePlayerData();
				break;
            case ForcedTutorialStages.Done:
                ResetShit();
                SaveTutorial();
                RaceCentral.System.DataUtils.SavePlayerData();
                break;
        }
    }

    /// <summary>
    /// TrackEditor and TrackPublish close the UI and destroy this object. TourProgress closes it
    /// and keeps the object. Garage sets its flag and, when the garage window is open, hands over
    /// to the forced flow without closing. A stage with no case here, such as MyTracks, changes
    /// nothing. Player data is saved in every case.
    /// </summary>
    void FinishSingleTutorial()
    {
        switch (CurrentSingleStage)
        {

            case SingleTutorialStages.TrackEditor:
                RaceCentral.Trackeditor.TrackEditorManager.instance.selectedBlock = -1;
                TrackEditorDone = TRUE;
                SingleStep = 0;
                CloseTutorial();
                Destroy(gameObject);
                break;

            case SingleTutorialStages.TourProgress:
                TourProgressDone = TRUE;
                SingleStep = 0;
                CurrentSingleTutorialStage = SingleTutorialStages.Done;
                CloseTutorial();
                break;

            case SingleTutorialStages.TrackPublish:
                SingleStep = 0;
                CloseTutorial();
                Destroy(gameObject);
                break;

            case SingleTutorialStages.Garage:
                GarageDone = TRUE;

                if (GameManager.CurrentWindow == Enums.Window.GarageMenu)
                {
                    ProgressForcedTutorial();
                }

                SingleStep = 0;
                break;
        }
        RaceCentral.System.DataUtils.SavePlayerData();
    }

    /// <summary>
    /// A pending stageDone is handled first, so the switch sees the stage after the advance.
    /// NotStarted, GameStart and Driving all end in StartTutorial, which loads the tutorial track;
    /// Tour only selects the car and rewinds the step; Garage and Done do nothing.
    /// </summary>
    public void SetTutorialProgress()
    {
        if (stageDone == 1)
        {
            stageDone = 0;
            SetNextForcedStage();
        }

        switch (CurrentForcedStage)
        {
            case ForcedTutorialStages.NotStarted:
                CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetLastUsedCar());
                StartTutorial();
                break;
            case ForcedTutorialStages.GameStart:
                
                CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetLastUsedCar());
                StartTutorial();
                break;
            case ForcedTutorialStages.Tour:
                CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetLastUsedCar());
                ForcedStep = 0;

                break;
            case ForcedTutorialStages.Driving:
                CurrentForcedStage = ForcedTutorialStages.GameStart;
                StartTutorial();
                break;
            case ForcedTutorialStages.Garage:
                break;
        }
    }
    #endregion

    #region Tutorial progress controll
    /// <summary>
    /// While the text is still being typed, the first press completes it and advances the step
    /// counter; the following press shows the next step.
    /// </summary>
    public void OnForcedTutorialButtonClicked()
    {
        if (tutorialStepRunning == true)
        {
            SkipToStepEnd(true);
        }
        else
        {
            ProgressForcedTutorial();
        }
    }
    public void OnSingleTutorialButtonClicked()
    {
        if (tutorialStepRunning == true)
        {
            SkipToStepEnd(false);
        }
        else
        {
            ProgressSingleTutorial();
        }
    }

    /// <summary>
    /// In the close branch, stageDone is handled before the callbacks run, so they see the next
    /// stage. Trace for Tour: presses on indices 0, 1 and 2 set ForcedStep to 1, 2 and 3, and index
    /// 2 also sets closeTutorial. The next call only closes. The next shows index 3, and since 3
    /// equals Count 4 minus 1, it sets stageDone. The race-button press then moves Tour to Done.
    /// </summary>
    public void ProgressForcedTutorial()
    {
        ResetTutorialUI();

        if (closeTutorial == true)
        {
            TutorialCharacter.SetActive(false);
            TutorialButton.SetActive(false);
            TextField.text = "";
            closeTutorial = false;

            if (stageDone == 1)
            {
                stageDone = 0;
                SetNextForcedStage();
            }

            if (customFunction != null)
            {
                customFunction();
            }
            if (customFunction2 != null)
            {
                customFunction2();
            }
            customFunction = null;
            customFunction2 = null;
        }
        else
        {
            // Steps are shown only once the forced tutorial has started and is not yet done. The
            // stage is advanced before ContinueForcedTutorial, so the first step of the new stage
            // is shown.
            if (ForcedTutorialStarted != FALSE && ForcedTutorialDone == FALSE)
            {
                if (stageDone == 1)
                {
                    stageDone = 0;
                    SetNextForcedStage();
                }
                    ContinueForcedTutorial();
            }
        }
    }

    /// <summary>
    /// Here stageDone finishes the whole single tutorial instead of moving to another stage. The
    /// close branch leaves stageDone alone. Trace for TrackEditor with 7 steps: index 5 sets
    /// closeTutorial and SingleStep 6. The next press closes, the next shows index 6 and sets
    /// stageDone, and the one after that finishes.
    /// </summary>
    public void ProgressSingleTutorial()
    {
        ResetTutorialUI();
        if (closeTutorial == true)
        {
            TutorialCharacter.SetActive(false);
            TutorialButton.SetActive(false);
            TextField.text = "";
            closeTutorial = false;            
            if (customFunction != null)
            {
                customFunction();
            }
            if (customFunction2 != null)
            {
                customFunction2();
            }
            customFunction2 = null;
            customFunction = null;
        }
        else
        {
            if (stageDone == 1)
            {
                stageDone = 0;
                FinishSingleTutorial();
            }
            else
            {
                ContinueSingleTutorial();
            }
        }
    }

    /// <summary>
    /// Stages without a case (MyTracks, Done) do nothing at all.
    /// </summary>
    void ContinueSingleTutorial()
    {
        switch (CurrentSingleStage)
        {
            case SingleTutorialStages.TrackEditor:
                if (activeTutorialSteps != TrackEditorSteps)
                {
                    activeTutorialSteps = TrackEditorSteps;
                }
                TrackEditorTutorial();
                break;
            case SingleTutorialStages.TourProgress:
                if (activeTutorialSteps != TourProgressSteps)
                {
                    activeTutorialSteps = TourProgressSteps;
                }
                TourProgressTutorial();
                break;
            case SingleTutorialStages.TrackPublish:
                if (activeTutorialSteps != TrackPublishSteps)
                {
                    activeTutorialSteps = TrackPublishSteps;
                }
                TrackPublishTutorial();
                break;
            case SingleTutorialStages.Garage:
                if (activeTutorialSteps != GarageSteps)
                {
                    activeTutorialSteps = GarageSteps;
                }
                GarageTutorial();
                break;
        }
    }

    /// <summary>
    /// A step is shown only in its own scene: GameStart in the game scene, Tour and Garage in the
    /// menu scene. Elsewhere only the list is switched. The Garage stage goes through
    /// GarageTutorial, which indexes by SingleStep instead of ForcedStep.
    /// </summary>
    void ContinueForcedTutorial()
    {
        switch (CurrentForcedStage)
        {
            case ForcedTutorialStages.GameStart:
                if (activeTutorialSteps != GameStartSteps)
                {
                    activeTutorialSteps = GameStartSteps;
                }
                if (GameManager.CurrentScene == Enums.Scene.GameScene)
                {
                    GameStartTutorial();
                }
                break;
            case ForcedTutorialStages.Tour:
                if (activeTutorialSteps != TimeAttackSteps)
                {
                    activeTutorialSteps = TimeAttackSteps;
                }
                if (GameManager.CurrentScene == Enums.Scene.MenuScene)
                {
                    TimeAttackTutorial();
                }
                break;
            case ForcedTutorialStages.Garage:
                if (activeTutorialSteps != GarageSteps)
                {
                    activeTutorialSteps = GarageSteps;
                }
                if (GameManager.CurrentScene == Enums.Scene.MenuScene)
                {
                    GarageTutorial();
                }
                break;
        }
    }
    #endregion

    #region Updater
    /// <summary>
    /// The step index must be smaller than activeTutorialSteps.Count, or the list indexing throws.
    /// Every showing advances the index exactly once: for text steps, TextCounter or SkipToStepEnd
    /// does it at the end of typing; for steps without text, the block at the end of this method
    /// does it.
    /// </summary>
    void UpdateTutorialScreen(bool hasText = true, bool forced = true)
    {
        int step = 0;
        if (forced)
        {
            step = ForcedStep;
        }
        else
        {
            step = SingleStep;
        }

        if (hasText)
        {
            if (!Container.activeSelf)
            {

                Container.SetActive(true);
            }
            TutorialButton.SetActive(true);
            ContinueIndicator.SetActive(true);
            // The typing speed is in seconds per character. A 40-character text waits 41 times,
            // about 2.05 s, because typing runs from 0 characters up to the full length.
            var speed = 0.05f;
            var s = Bellaria.Localization.BellariaLanguageManager.GetText(activeTutorialSteps[step].Texts);
            StartCoroutine(TextCounter(TextField, s, speed, forced));

            // The else-if condition is the negation of the if condition, so it acts as a plain
            // else.
            if (activeTutorialSteps[step].OnRightSide)
            {
                SwitchToRightSide();
            }
            else if (!activeTutorialSteps[step].OnRightSide)
            {
                SwitchToLeftSide();
            }
        }

        // Resets the hand animation and any position tween first, so that the position set below
        // is read from a resting pointer.
        PointerAnimator.Play("Empty");
        IndicatorPointer.transform.DORewind();
        IndicatorPointer.transform.DOComplete();
        if (activeTutorialSteps[step].HasTapPointer || activeTutorialSteps[step].HasIndicatorPointer)
        {
            // An overlay position is used as it is; any other position is treated as a world point
            // and converted to screen space with Camera.main.
            if (activeTutorialSteps[step].PointerOnOverlayCanvas)
            {
                IndicatorPointer.transform.position = _activePointerPosition;
            }
            else
            {
                IndicatorPointer.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, _activePointerPosition);
            }
            // When a step sets both HasTapPointer and HasIndicatorPointer, the tap animation wins.
            if (activeTutorialSteps[step].HasTapPointer)
            {
                IndicatorPointer.gameObject.SetActive(true);
                IndicatorPointer.transform.rotation = new Quaternion(0, 0, 0, 0);
                // The extra 90 degree turn is applied only to tap pointers.
                if(activeTutorialSteps[step].UpsideDownIndicator)
                    IndicatorPointer.transform.Rotate(new Vector3(0f, 0f, 90f));
                PointerAnimator.Play("TutorialHandTap");

            }
            else if (activeTutorialSteps[step].HasIndicatorPointer)
            {
                IndicatorPointer.gameObject.SetActive(true);
                IndicatorPointer.transform.rotation = new Quaternion(0, 0, 0, 0);
                PointerAnimator.Play("TutorialHandPoint");
                if (activeTutorialSteps[step].HorizontalIndicator)
                {
                    IndicatorPointer.transform.Rotate(IndicatorRotationHorizontal);
                    // An endless yoyo that moves 18 units and back every 0.5 s from the position
                    // set above. It runs until ResetTutorialUI kills it.
                    IndicatorPointer.transform.DOMoveX(IndicatorPointer.transform.position.x - 18f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }
                else if (!activeTutorialSteps[step].HorizontalIndicator)
                {
                    IndicatorPointer.transform.DOMoveY(IndicatorPointer.transform.position.y - 18f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }
            }            
        }

        // Steps without text advance here because no TextCounter runs. For example, with the four
        // Tour steps, ForcedStep 3 sets stageDone instead of becoming 4.
        if (!hasText)
        {
            if (forced)
            {
                if (ForcedStep == activeTutorialSteps.Count - 1)
                {
                    stageDone = 1;
                }
                else
                {
                    ForcedStep++;
                }
            }
            else
            {
                if (SingleStep == activeTutorialSteps.Count - 1)
                {
                    stageDone = 1;
                }
                else
                {
                    SingleStep++;
                }
            }
        }
    }

    /// <summary>
    /// Flips the container, text and continue indicator with a negative X scale, and moves the
    /// character to the middle of the left edge with a top-left pivot.
    /// </summary>
    void SwitchToLeftSide()
    {
        Container.transform.localScale = LeftSideScale;
        TextField.transform.localScale = LeftSideScale;
        ContinueIndicator.transform.localScale = LeftSideScale;
        TutorialCharacter.GetComponent<RectTransform>().anchorMax = LeftAnchor;
        TutorialCharacter.GetComponent<RectTransform>().anchorMin = LeftAnchor;
        TutorialCharacter.GetComponent<RectTransform>().pivot = LeftTopPivot;
    }

    void SwitchToRightSide()
    {
        Container.transform.localScale = RightSideScale;
        TextField.transform.localScale = RightSideScale;
        ContinueIndicator.transform.localScale = RightSideScale;
        TutorialCharacter.GetComponent<RectTransform>().anchorMax = RightAnchor;
        TutorialCharacter.GetComponent<RectTransform>().anchorMin = RightAnchor;
        TutorialCharacter.GetComponent<RectTransform>().pivot = RightTopPivot;
    }
    #endregion

    #region Tutorials
    /// <summary>
    /// Only step 1 exists. It enables the in-game tutorial panel, switches the pause menu into
    /// tutorial mode and hooks the claim button to progress. Because stageDone and closeTutorial
    /// are both set, the claim press hides the tutorial and moves GameStart to Tour with ForcedStep
    /// 0. No text is shown, so ForcedStep is not advanced here.
    /// </summary>
    public void GameStartTutorial()
    {
        var step = activeTutorialSteps[ForcedStep].StepNumber;
        switch (step)
        {
            case 1:
                InGameUIManager.instance.TutorialPanel.SetActive(true);
                InGameUIManager.instance.InGameHUD.PausePanel.GetComponent<RaceCentral.UI.PauseMenu>().ToggleTutorialMode();
                InGameUIManager.instance.HighscoreDialog.BossResultPanel.GetComponent<RaceCentral.UI.BossResultPanel>().ClaimButton.GetComponent<Button>().onClick.AddListener(() => { ProgressForcedTutorial(); });
                stageDone = 1;
                closeTutorial = true;
                break;
        }
    }

    public void TimeAttackTutorial()
    {
        var stepNum = activeTutorialSteps[ForcedStep].StepNumber;
        switch (stepNum)
        {
            case 1:
                // Each step sets the pointer target, and UpdateTutorialScreen then advances the
                // index without showing text.
                _activePointerPosition = UIManager.instance.GetMenu<RaceCentral.UI.MainMenu>().GetTab<RaceCentral.UI.CareerTab>().TourButton.transform.position;
                break;
            case 2:
                // Points at the first child of the career map panel.
                var pos = UIManager.instance.GetMenu<RaceCentral.UI.CareerMenu>().MapPanel.GetChild(0).gameObject;
                _activePointerPosition = pos.transform.position;
                break;
            case 3:
                // Uses the position cached when the menu loaded; closeTutorial makes the next
                // press hide the tutorial.
                _activePointerPosition = playbuttonPos;
                closeTutorial = true;
                break;
            case 4:
                _activePointerPosition = UIManager.instance.GetMenu<RaceCentral.UI.GarageMenu>().RaceButton.transform.position;
                // This last Tour step waits for the garage race button, whose press triggers the
                // stage advance.
                UIManager.instance.GetMenu<RaceCentral.UI.GarageMenu>().RaceButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ProgressForcedTutorial();
                });
                break;
            default:
                break;
        }
        UpdateTutorialScreen(false, true);
    }

    /// <summary>
    /// Step 1 clears the purchased cars, chooses the starting car, selects the first class C car,
    /// saves, and points at the buy button. UpdateTutorialScreen then advances SingleStep; with one
    /// step in the list, it sets stageDone.
    /// </summary>
    public void GarageTutorial()
    {
        var step = activeTutorialSteps[SingleStep].StepNumber;
        switch (step)
        {
            case 1:
                PlayerProgression.PurchasedCars.Clear();
                if(!IsCarRandomized)
                {
                    // The int overload of Random.Range excludes its maximum, so an array of 3 cars
                    // gives an index from 0 to 2.
                    int carRandomizer = UnityEngine.Random.Range(0, Constants.STARTSELECTEDCARS.Length);

                    if (carRandomizer >= Constants.STARTSELECTEDCARS.Length)
                    {
                        carRandomizer = 0;
                    }
                    PlayerProgression.LastUsedCar = Constants.STARTSELECTEDCARS[carRandomizer];
                    IsCarRandomized = true;
                }                
                GameManager.selectedCar.Code = PlayerProgression.LastUsedCar;
                CarSelectHandler.instance.SelectClassFirstCar(Enums.CarPerformance.C);
                RaceCentral.System.DataUtils.SavePlayerData();                

                _activePointerPosition = UIManager.instance.GetMenu<RaceCentral.UI.GarageMenu>().BuyButton.gameObject.transform.position;
                break;

            default:
                break;
        }
        UpdateTutorialScreen(false, false);
    }

    public void TourProgressTutorial()
    {
        // The mask stays on until TextCounter or SkipToStepEnd finishes the text.
        Mask.SetActive(true);        

        var step = activeTutorialSteps[SingleStep].StepNumber;
        switch (step)
        {
            case 1:
                // Aims at the fourth tier level of the overall progress bar.
                var pos = UIManager.instance.GetMenu<RaceCentral.UI.CareerMenu>().GetTab<RaceCentral.UI.CareerTourTab>().TourProgressBar.OverallProgressTierLevels[3].gameObject;
                _activePointerPosition = pos.transform.position;
                break;
            case 2:
                break;
            default:
                break;
        }

        TutorialCharacter.SetActive(true);
        UpdateTutorialScreen(true, false);
    }

    /// <summary>
    /// Works on ForcedStep and the forced text path with whichever list is active. Step 1 stops the
    /// top bar from blocking raycasts until ResetTrackEditorCanvases turns it back on.
    /// </summary>
    public void MyTracksTutorial()
    {
        var step = activeTutorialSteps[ForcedStep].StepNumber;
        switch (step)
        {
            case 1:
                TopBarCanvas.blocksRaycasts = false;
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            default:
                break;
        }
        TutorialCharacter.SetActive(true);
        UpdateTutorialScreen(true, true);
    }

    public void TrackEditorTutorial()
    {
        Mask.SetActive(true);

        // Pins the stage so that FinishSingleTutorial takes the TrackEditor branch even if the
        // saved stage was different.
        if (CurrentSingleStage != SingleTutorialStages.TrackEditor)
        {
            CurrentSingleStage = SingleTutorialStages.TrackEditor;
        }
        // Clears the selected block at every step so a placement made during the tutorial does not
        // carry over.
        RaceCentral.Trackeditor.TrackEditorManager.instance.selectedBlock = -1;

        var step = activeTutorialSteps[SingleStep].StepNumber;
        switch (step)
        {
            case 1:
                break;
            case 2:                
                break;
            case 3:
                // GameObject.Find matches the exact object name and returns only active objects,
                // so the button must be active and keep this name.
                _activePointerPosition = GameObject.Find("Erasermode Button").transform.position;
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                // Points at the third asphalt block and closes after this step, leaving the player
                // free to act before the last step.
                _activePointerPosition = RaceCentral.Trackeditor.TrackEditorManager.instance.BlockObjectsAsphalt[2].gameObject.transform.position; ;
                closeTutorial = true;
                break;
            case 7:
                _activePointerPosition = GameObject.Find("Test Track Button").transform.position;
                break;
            default:
                break;

        }

        TutorialCharacter.SetActive(true);
        UpdateTutorialScreen(true, false);
    }

    public void TrackPublishTutorial()
    {
        Mask.SetActive(true);

        // The positions below come from the track-test result panel and are overlay-canvas
        // positions, because these steps set PointerOnOverlayCanvas.
        var step = activeTutorialSteps[SingleStep].StepNumber;
        switch (step)
        {
            case 1:
                break;
            case 2:
                _activePointerPosition = InGameUIManager.instance.HighscoreDialog.TrackTestResultPanel.GetComponent<RaceCentral.UI.TrackEditorResultUI>().TrackValueContainer.gameObject.transform.position;
                break;
            case 3:
                _activePointerPosition = InGameUIManager.instance.HighscoreDialog.TrackTestResultPanel.GetComponent<RaceCentral.UI.TrackEditorResultUI>().PublishButton.transform.position;
                break;
            default:
                break;
        }

        TutorialCharacter.SetActive(true);
        UpdateTutorialScreen(true, false);
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Shows the continue button and indicator after the delay and removes the mask if it is on.
    /// </summary>
    IEnumerator WaitBeforeNextStep(float time, bool hasPointer)
    {
        yield return new WaitForSeconds(time);
        TutorialButton.SetActive(true);
        ContinueIndicator.SetActive(true);        
        if (Mask.activeSelf)
        {
            Mask.SetActive(false);
        }
    }

    /// <summary>
    /// The step index is captured before typing starts, and the counter is advanced only after the
    /// loop completes. A coroutine stopped early, by ResetTutorialUI, CloseTutorial or
    /// SkipToStepEnd, leaves the counter where it was.
    /// </summary>
    IEnumerator TextCounter(Text textItem, string text, float speed, bool forced)
    {
        tutorialStepRunning = true;
        int step = 0;
        if (forced)
        {
            step = ForcedStep;
        }
        else
        {
            step = SingleStep;
        }

        int index = 0;
        string subText = "";
        // Running up to and including text.Length makes the last pass show the whole string;
        // Substring(0, Length) is valid.
        while (index <= text.Length)
        {
            subText = text.Substring(0, index);
            textItem.text = subText;
            yield return new WaitForSeconds(speed);
            index++;
        }

        // On the last index, stageDone is set instead of incrementing, so the counter never moves
        // past Count - 1.
        if (step == activeTutorialSteps.Count - 1)
        {
            stageDone = 1;
        }
        else if (forced)
        {
            ForcedStep++;
        }
        else
        {
            SingleStep++;
        }

        tutorialStepRunning = false;
        ContinueIndicator.SetActive(true);

        if (Mask.activeSelf)
        {
            Mask.SetActive(false);
        }
    }

    /// <summary>
    /// Raises true, waits the given seconds, then raises false; StopAllCoroutines would skip the
    /// false.
    /// </summary>
    IEnumerator PlaySoundUntil(float time)
    {
        if (OnSpeechToggle != null)
        {
            OnSpeechToggle(true);
        }

        yield return new WaitForSeconds(time);

        if (OnSpeechToggle != null)
        {
            OnSpeechToggle(false);
        }
    }
    #endregion

    #region Skip stuff
    /// <summary>
    /// Does what TextCounter would have done at its end: shows the full localized text and advances
    /// the step index once. Because typing was still running, the current counter value is the
    /// index of the step on screen.
    /// </summary>
    void SkipToStepEnd(bool forced)
    {
        int step = 0;
        if (forced)
        {
            step = ForcedStep;
        }
        else
        {
            step = SingleStep;
        }
        tutorialStepRunning = false;
        if (OnSpeechToggle != null)
        {
            OnSpeechToggle(false);
        }
        StopAllCoroutines();
        TextField.text = Bellaria.Localization.BellariaLanguageManager.GetText(activeTutorialSteps[step].Texts);
        ContinueIndicator.SetActive(true);
        if (Mask.activeSelf)
        {
            Mask.SetActive(false);
        }
        if (step == activeTutorialSteps.Count - 1)
        {
            stageDone = 1;
        }
        else if (forced)
        {
            ForcedStep++;
        }
        else
        {
            SingleStep++;
        }
    }
    #endregion

    /// <summary>
    /// Because each showing has already advanced the counter, going back one index shows the same
    /// step again. For example, ForcedStep 2 after showing index 1 becomes 1, and index 1 is shown
    /// again. ForcedStep has no lower bound, so at 0 the index becomes -1.
    /// </summary>
    public void ReverseTutorialStep()
    {
        ForcedStep--;
        if (stageDone == 1)
        {
            stageDone = 0;
        }
        ContinueForcedTutorial();
    }

    #region Tutorial track
    /// <summary>
    /// Fills GameManager's track arrays from comma-separated strings, one parsed int per array
    /// slot. Each string needs at least as many numeric entries as its array has slots, or indexing
    /// or int.Parse throws. It then sets tutorial mode, records the previous window and closes the
    /// current scene so that the game scene loads.
    /// </summary>
    public void StartTutorialTrackLevel(RaceCentral.Azure.Models.MapData paramData)
    {
        GameManager.CurrentTrackId = paramData.Id;
        GameManager.LapsInRace = paramData.Laps;
        string[] tempText = paramData.BlockCharacters.Split(',');

        for (int i = 0; i < GameManager.Track.Length; i++)
            GameManager.Track[i] = int.Parse(tempText[i]);

        string[] tempRotationText = paramData.RotationCharacters.Split(',');		

		for (int i = 0; i < GameManager.Track_rotates.Length; i++)
			GameManager.Track_rotates[i] = int.Parse(tempRotationText[i]);

		string[] tempTypeText = paramData.TypeCharacters.Split(',');

		for (int i = 0; i < GameManager.Track_rotates.Length; i++)
			GameManager.Track_Block_Type[i] = int.Parse(tempTypeText[i]);
				
		string[] tempSpecialText = paramData.DecorationCharacters.Split(',');

		for (int i = 0; i < GameManager.Track_Block_Special.Length; i++)
			GameManager.Track_Block_Special[i] = int.Parse(tempSpecialText[i]);

        GameManager.CurrentGameMode = Enums.GameModes.Tutorial;
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Enums.Window.InGame;
        GameManager.NextScene = Enums.Scene.GameScene;
        RaceCentral.UI.TransitionManager.instance.CloseScene();
    }
    #endregion
}
