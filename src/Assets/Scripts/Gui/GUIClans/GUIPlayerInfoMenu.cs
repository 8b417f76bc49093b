/*
 * init caches the buttons and leaves the menu inactive. The clan tab then calls updateData to
 * place the menu and set it up for a member, and show and hide fade it in and out. hide fades the
 * canvas group out and schedules finishHide after the same ANIMATION_TIME to deactivate the
 * object. show cancels that pending call while it is still registered, so a menu reopened mid-fade
 * is not switched off by the old timer. The action buttons only forward the chosen member to the
 * clan tab.
 */
using Cocos2D;
using UnityEngine;

// The little menu that pops beside a clan member: view his village, promote, demote or kick him out, as my clan role allows.
public class GUIPlayerInfoMenu : MonoBehaviour
{
    private const float ANIMATION_TIME = 0.2f;

    private GUIClanInfoTab _clanTab;
    private GUIClanUserInfo _userInfo;
    private CanvasGroup _canvasGroup;

    private GameObject _promoteButton;
    private GameObject _demoteButton;
    private GameObject _kickOutButton;

    private bool _hidding;
    /// <summary>
    /// -1 means no hide is scheduled; any other value is the planner id that show unregisters.
    /// </summary>
    private int _hideInvokeId = -1;

    public void init(GUIClanInfoTab clanTab)
    {
        _clanTab = clanTab;
        _canvasGroup = GetComponent<CanvasGroup>();
        _promoteButton = transform.Find("Bg/PromoteButton").gameObject;
        _demoteButton = transform.Find("Bg/DemoteButton").gameObject;
        _kickOutButton = transform.Find("Bg/KickOutButton").gameObject;
        gameObject.SetActive(false);
    }

    public void show()
    {
        if (_hideInvokeId != -1)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideInvokeId);
            _hideInvokeId = -1;
        }
        _hidding = false;
        gameObject.SetActive(true);
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(ANIMATION_TIME, 0f, 1f), _canvasGroup, false);
    }

    // Puts the menu beside the member and shows only the actions my role may do on his.
    public void updateData(ClanRoleModel myRole, GUIClanUserInfo userInfo)
    {
        _userInfo = userInfo;
        // Only the vertical position follows the member's row; x and z stay where the menu was
        // laid out.
        transform.position = new Vector3(transform.position.x, userInfo.transform.position.y, transform.position.z);

        string myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        ClanRoleModel userRole = ClanRoleModel.getRoleByID(userInfo.getUserInfo().role);
        // No action is offered on my own entry, or when either role cannot be found.
        bool canAct = myRole != null && userRole != null && userInfo.getUserInfo().id != myId;

        _promoteButton.SetActive(canAct && ClanRoleModel.canPromote(myRole, userRole));
        _demoteButton.SetActive(canAct && ClanRoleModel.canDemote(myRole, userRole));
        _kickOutButton.SetActive(canAct && ClanRoleModel.canKickOut(myRole, userRole));
    }

    public void hide()
    {
        // Skipped when the menu is already inactive or fading out, so repeated calls do not
        // register a second timer.
        if (!gameObject.activeSelf || _hidding)
        {
            return;
        }
        _hidding = true;
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(ANIMATION_TIME, 1f, 0f), _canvasGroup, false);
        _hideInvokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), ANIMATION_TIME, new InvokeTimeFinish(finishHide), ANIMATION_TIME).id;
    }

    private void finishHide()
    {
        _hideInvokeId = -1;
        _hidding = false;
        gameObject.SetActive(false);
    }

    public bool isVisible()
    {
        return gameObject.activeSelf;
    }

    public bool isHidding()
    {
        return _hidding;
    }

    public void clickInViewInMap()
    {
        _clanTab.clickInViewInMap(_userInfo);
        // Viewing a village closes the menu, while promote, demote and kick out leave it open.
        hide();
    }

    public void clickInPromote()
    {
        _clanTab.clickInPromote(_userInfo);
    }

    public void clickInDemote()
    {
        _clanTab.clickInDemote(_userInfo);
    }

    public void clickInKickOut()
    {
        _clanTab.clickInKickOut(_userInfo);
    }
}
