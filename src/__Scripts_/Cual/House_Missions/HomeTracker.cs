/*
 * Keeps an on-screen arrow pointing toward the main player's home cell on the big map and shows
 * the distance as "N Km". Awake records the arrow's starting position and circle radius and
 * subscribes to scene and player events, and it leaves the component disabled. Loading the map
 * scene enables Update, and the start of a battle-map load disables it again. Update reacts only
 * when the direction to home has moved by more than 0.5 on either axis. It then fades the arrow
 * and text in or out with Cocos2D actions, depending on whether the camera's finish position is
 * farther from home than iconOffsetFromCenterCam, and it turns and places the arrow unless the
 * arrow has fully faded out.
 */
using Cocos2D;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HomeTracker : MonoBehaviour {
    private TouchCameraInertiaTest myCamera;
    /// <summary>
    /// The arrow's position at Awake; Update treats it as a screen point for ScreenToWorldPoint and
    /// as the centre of the arrow's circle.
    /// </summary>
    private Vector3 HPAScreenStartPos;
    private Vector3 myHome;
    public Transform homePointerArrow;
    public Image homePointerArrowImage;
    public TextMeshProUGUI kmTextMesh;
    private StringBuilder sb = new StringBuilder();
    private float dist;
    private float iconOffsetFromCenterCam;
    /// <summary>
    /// 0 idle, 1 fading in, 2 fading out, 3 faded in, 4 faded out; only fadeInHPA, fadeOutHPA,
    /// their callbacks and onBigMapWasLoaded change it.
    /// </summary>
    private byte fadeState;
    /// <summary>
    /// The direction to home at the last update, used as the reference for the change threshold.
    /// </summary>
    private float prevToMyHomeX, prevToMyHomeY;
    private float rad;

    void Awake() {
        // (-1,-1) marks "no home cell yet"; onBigMapWasLoaded checks x == -1.
        myHome = new Vector2(-1, -1);

        RectTransform rect = (RectTransform)transform;
        HPAScreenStartPos = homePointerArrow.position;
        // A quarter of (width - xMin), e.g. width 400 with xMin -200 gives 600 * 0.25 = 150.
        rad = (rect.rect.width - rect.rect.x) * 0.25f;

        myCamera = Camera.main.GetComponent<TouchCameraInertiaTest>();

        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onBigMapWasLoaded;
        Singleton<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapSceneStartLoading;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;

        enabled = false;
    }

    void onPlayerWasLoaded(Player p, bool isMainP) {
        if (isMainP) {
            // Removing before adding keeps exactly one subscription when the main player is loaded
            // more than once.
            p.getPlayerInfo().OnPlayerCellChanged -= onPlayerCellChanged;
            p.getPlayerInfo().OnPlayerCellChanged += onPlayerCellChanged;
        }
    }

    void onPlayerCellChanged(Point cell) {
        myHome = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BIG_MAP_GRID_SPACE);
    }

    void handleOnOrtographicSizeChanged(float ortographic) {
        Camera cam = Camera.main;
        Vector3 worldSC = cam.ScreenToWorldPoint(HPAScreenStartPos);
        Vector3 camPos = cam.transform.position;
        Vector3 vCalc = worldSC - camPos;
        // The world distance from the camera centre to the point under the arrow, plus 2. It stays
        // 0 until the first zoom change, so until then any positive distance shows the arrow.
        iconOffsetFromCenterCam = Vector2Utils.fastMagnitude(vCalc.x, vCalc.y) + 2;
    }

    void onBattleMapSceneStartLoading(IScene oldScene, IScene newScene) {
        // Pairs with the subscription in onBigMapWasLoaded, so handlers do not pile up across map
        // loads.
        myCamera.OnOrtographicSizeChanged -= handleOnOrtographicSizeChanged;
        enabled = false;
    }

    void onBigMapWasLoaded() {
        // Uses the saved map cell when no cell-change event has set the home yet.
        if (myHome.x == -1) {
            onPlayerCellChanged(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell());
        }

        myCamera.OnOrtographicSizeChanged += handleOnOrtographicSizeChanged;
        // Reset to idle, so the next update starts a fade in or a fade out.
        fadeState = 0; //idle
        enabled = true;
    }

    void Update() {
        Vector3 screenPos = HPAScreenStartPos;
        Vector3 worldSC = Camera.main.ScreenToWorldPoint(screenPos);

        // World vector from the point under the arrow's start position to home.
        float toMyHomeX = (myHome.x - worldSC.x);
        float toMyHomeY = (myHome.y - worldSC.y);

        float _dx = (toMyHomeX - prevToMyHomeX);
        float _dy = (toMyHomeY - prevToMyHomeY);

        _dx = _dx < 0 ? -_dx : _dx;
        _dy = _dy < 0 ? -_dy : _dy;

        const float SMALLEST_CHANGE_TO_NEED_UPDATE = 0.5f; 
            //less  ==  more updates, more precision
            //more  ==  less updates, less precision

        if (_dx > SMALLEST_CHANGE_TO_NEED_UPDATE || _dy > SMALLEST_CHANGE_TO_NEED_UPDATE) {
            // Moves the reference only when an update runs; e.g. a change of 0.3 is skipped, but
            // it still counts toward later frames until the total passes 0.5.
            prevToMyHomeX = toMyHomeX; prevToMyHomeY = toMyHomeY;

            //Show arrow and kmTextMesh
            Vector3 finish = myCamera.getFinishPos();
            // Measured from the position the camera returns from getFinishPos, not from its
            // current centre.
            dist = Vector2Utils.fastMagnitude(finish.x, finish.y, myHome.x, myHome.y);
            updateFadeState();

            // In state 4 the arrow and text are faded out, so they are not updated.
            if (fadeState != 4) {
                // Dividing by the length gives a unit direction, e.g. (3,4) becomes (0.6,0.8).
                float calced = Vector2Utils.fastMagnitude(toMyHomeX, toMyHomeY);
                updateDistText();
                updateArrowDirAndPos(toMyHomeX / calced, toMyHomeY / calced);
            }
        }
    }

    void updateDistText() {
        sb.Length = 0;
        // The distance is cut to a whole number, e.g. 12.8 shows "12 Km"; the StringBuilder is
        // cleared and reused.
        kmTextMesh.text = sb.Append((int)dist).Append(" Km").ToString();
    }

    void updateArrowDirAndPos(float normX, float normY) {
        //arrow rotate
        float degreeAngle = Vector2Utils.angleDegree(normX, normY);
        CSTransform.setRotationZ(homePointerArrow, degreeAngle);

        //updatePosition
        homePointerArrow.position = new Vector3((HPAScreenStartPos.x + normX * rad), (HPAScreenStartPos.y + normY * rad), 0);
    }


    void updateFadeState() {
        // States 1 (fading in) and 3 (shown) need no action here, and states 2 and 4 in the hide
        // branch are left as they are.
        if (dist > iconOffsetFromCenterCam) { //show
            switch (fadeState) {
                //idle
                case 0:
                    fadeInHPA();
                    break;
                //fading out
                case 2:
                    // Removing the fade-out also drops its fadeOutComplete callback, so the state
                    // cannot jump to 4 after the fade-in starts.
                    Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(homePointerArrowImage);
                    Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(kmTextMesh);
                    fadeInHPA();
                    break;
                //idle (owner request to hide)
                case 4:
                    fadeInHPA();
                    break;
            }
        } else { //hide
            switch (fadeState) {
                //idle, fadeInFinish
                case 0:
                case 3:
                    fadeOutHPA();
                    break;
                //fading out, idle (ownerRequestHide)
                case 2:
                case 4:
                    break;
                //fading in
                case 1:
                    Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(homePointerArrowImage);
                    Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(kmTextMesh);
                    fadeOutHPA();
                    break;
            }
        }
    }

    void fadeInHPA() {
        // Only the arrow's sequence carries the callback; the text fades in parallel over the same
        // 0.5 s.
        fadeState = 1; //fading in state
        CCFadeIn _fadein = new CCFadeIn(0.5f);
        CCFadeIn _fadein2 = new CCFadeIn(0.5f);
        CCCallFunc _endCallback = new CCCallFunc(fadeInComplete);
        CCSequence animationSeq = new CCSequence(_fadein, _endCallback);

        Singleton<CCActionManager>.Instance.AddAction(animationSeq, homePointerArrowImage, false);
        Singleton<CCActionManager>.Instance.AddAction(_fadein2, kmTextMesh, false);
    }

    void fadeOutHPA() {
        // State 2 holds until fadeOutComplete sets 4 once the arrow's 0.5 s fade ends.
        fadeState = 2; //fadingOut state
        CCFadeOut _fadeout = new CCFadeOut(0.5f);
        CCFadeOut _fadeout2 = new CCFadeOut(0.5f);
        CCCallFunc _endCallback = new CCCallFunc(fadeOutComplete);
        CCSequence animationSeq = new CCSequence(_fadeout, _endCallback);

        Singleton<CCActionManager>.Instance.AddAction(animationSeq, homePointerArrowImage, false);
        Singleton<CCActionManager>.Instance.AddAction(_fadeout2, kmTextMesh, false);
    }

    void fadeInComplete() {
        fadeState = 3;
    }

    void fadeOutComplete() {
        fadeState = 4;
    }

    private void OnDestroy() {
        // During a reload or an application quit, no singleton is touched and the handlers are
        // left as they are.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }

        SceneManager sMngr = Singleton<SceneManager>.Instance;
        sMngr.OnBattleMapSceneStartLoading -= onBattleMapSceneStartLoading;
        sMngr.OnMapSceneWasLoaded -= onBigMapWasLoaded;

        DataPersistent data = Singleton<DataPersistent>.Instance;
        data.getMainPlayer().getPlayerInfo().OnPlayerCellChanged -= onPlayerCellChanged;
        data.OnPlayerWasLoaded -= onPlayerWasLoaded;
    }
}
