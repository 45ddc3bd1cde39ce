/* Rewired Constants
   This list was generated on 15.05.2024 16:06:10
   The list applies only to the Rewired Input Manager from which it was generated. If you use a different Rewired Input Manager, you will have a different set of constants.
   Rewired Input Manager Descriptive Name: Behaviour
   
   Use the Rewired_Config static class instead to access publicly exposed fields from the various config classes.
*/


using Rewired.Data.Mapping;

/// <summary>
/// This file provides a list of constants for all of the elements in the Rewired Input Manager.
/// Note that this file may be overwritten. Always make a backup copy before making changes to this file.
/// </summary>
public static class RewiredActions
{
    /// <summary>
    /// Each constant is a Rewired action id. The attribute only records a category and a friendly
    /// name, and the int value alone identifies the action, so these constants can be passed
    /// wherever Rewired's Player methods accept an action id in place of an action name.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Back" )]
    public const int Back = 20;
    /// <summary>
    /// Mouse0 to Mouse2 hold the consecutive ids 23, 24 and 25, while Back, declared before them,
    /// holds 20. Ids in this class follow neither declaration order nor a fixed step.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Mouse0" )]
    public const int Mouse0 = 23;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Mouse1" )]
    public const int Mouse1 = 24;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Mouse2" )]
    public const int Mouse2 = 25;
    /// <summary>
    /// Action0 is in the Default category, but Action1 (133) is under UI, so the numeric suffix
    /// ties the two to neither one category nor adjacent ids.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Action0" )]
    public const int Action0 = 67;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Action1" )]
    public const int Action1 = 133;
    /// <summary>
    /// CheckBoxR and CheckBoxL share the friendly name CheckBox, yet they are separate actions with
    /// ids 39 and 43. Only the constant name tells them apart.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "CheckBox" )]
    public const int CheckBoxR = 39;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "CheckBox" )]
    public const int CheckBoxL = 43;
    /// <summary>
    /// TakeOne is 121 and MouseTakeOne is 120. They are distinct actions, so reading one never
    /// reports input mapped to the other.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeOne" )]
    public const int TakeOne = 121;
    /// <summary>
    /// TakeHalf is 40 while MouseTakeHalf is 106, so the mouse variant cannot be derived from this
    /// id.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeHalf" )]
    public const int TakeHalf = 40;
    /// <summary>
    /// Because these are const, every use is fixed at compile time, and code in another assembly
    /// picks up a changed id only after that assembly is rebuilt.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "PutOne" )]
    public const int PutOne = 41;
    /// <summary>
    /// TakeFullStak, PutFullStak and MoveFullStak form the run 57 to 59, but they are declared in
    /// the order 58, 57, 59.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "PutFullStak" )]
    public const int PutFullStak = 58;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeFullStak" )]
    public const int TakeFullStak = 57;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MoveFullStak" )]
    public const int MoveFullStak = 59;
    /// <summary>
    /// Drop is 60 and Activate is 61, separate from MouseDropItem at 65.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Drop" )]
    public const int Drop = 60;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Activate" )]
    public const int Activate = 61;
    /// <summary>
    /// DecValue is 19 and IncValue is 22; the ids between them, 20 and 21, belong to Back and
    /// Start.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "DecValue" )]
    public const int DecValue = 19;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "IncValue" )]
    public const int IncValue = 22;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "UIHorizontal" )]
    public const int UIHorizontal = 26;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "UIVertical" )]
    public const int UIVertical = 27;
    /// <summary>
    /// Id 28 lies between UIVertical (27) and UISubmit (29), and no constant in this class holds
    /// it.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "UISubmit" )]
    public const int UISubmit = 29;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "UICancel" )]
    public const int UICancel = 30;
    /// <summary>
    /// MouseDropItem and MouseMoveItem take 65 and 66, a separate run from Drop and MoveFullStak.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MouseDropItem" )]
    public const int MouseDropItem = 65;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MouseMoveItem" )]
    public const int MouseMoveItem = 66;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Close" )]
    public const int Close = 68;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ExitGame" )]
    public const int ExitGame = 69;
    /// <summary>
    /// LeftSelect and RightSelect take 81 and 82, with Left holding the lower id.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "LeftSelect" )]
    public const int LeftSelect = 81;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "RightSelect" )]
    public const int RightSelect = 82;
    /// <summary>
    /// SellOne and SellAll are the adjacent ids 97 and 98.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "SellOne" )]
    public const int SellOne = 97;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "SellAll" )]
    public const int SellAll = 98;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MouseTakeHalf" )]
    public const int MouseTakeHalf = 106;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MouseTakeOne" )]
    public const int MouseTakeOne = 120;
    /// <summary>
    /// MousePutOne is 107, while MouseTakeOne, declared just before it, is 120, so even
    /// neighbouring declarations can lie far apart in id.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "MousePutOne" )]
    public const int MousePutOne = 107;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeAndDrop" )]
    public const int TakeAndDrop = 114;
    /// <summary>
    /// A constant's name can be changed without touching its id, but every reference to the name
    /// must change with it. The friendly name in the attribute is a separate string.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ChangeInCaterogy" )]
    public const int ChangeInCaterogy = 124;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Confirm" )]
    public const int Confirm = 130;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Equip" )]
    public const int Equip = 131;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ShowStats" )]
    public const int ShowStats = 132;
    /// <summary>
    /// Sort (135) is declared before Swap (134). All 123 ids in this class are distinct, so any of
    /// them can serve as case labels in one switch without a duplicate-label error.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Sort" )]
    public const int Sort = 135;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Swap" )]
    public const int Swap = 134;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeOff" )]
    public const int TakeOff = 136;
    /// <summary>
    /// BuyOnAll and BuyOne take 137 and 138.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "BuyOnAll" )]
    public const int BuyOnAll = 137;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "BuyOne" )]
    public const int BuyOne = 138;
    /// <summary>
    /// PutAllChest and TakeAllFromChest take 139 and 140.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "PutAllChest" )]
    public const int PutAllChest = 139;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "TakeAllFromChest" )]
    public const int TakeAllFromChest = 140;
    /// <summary>
    /// HeroTabLeft is 101 and HeroTabRight is 102.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "HeroTabLeft" )]
    public const int HeroTabLeft = 101;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "HeroTabRight" )]
    public const int HeroTabRight = 102;
    /// <summary>
    /// DeleteServer and BanServer are 44 and 45, inside the UI category.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "DeleteServer" )]
    public const int DeleteServer = 44;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "BanServer" )]
    public const int BanServer = 45;
    /// <summary>
    /// NavigateInFilterRight is 127 but NavigateInFilterLeft is 141, so a partner in a left/right
    /// pair cannot be found by adding or subtracting one.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "NavigateInFilterRight" )]
    public const int NavigateInFilterRight = 127;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "NavigateInFilterLeft" )]
    public const int NavigateInFilterLeft = 141;
    /// <summary>
    /// StopProduction (142) through ZoomOut (149) form a consecutive run, apart from
    /// DeleteMinibuilding at 117.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "StopProduction" )]
    public const int StopProduction = 142;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "DeleteMinibuilding" )]
    public const int DeleteMinibuilding = 117;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "AddRemoveBot" )]
    public const int AddRemoveBot = 143;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ServerType" )]
    public const int ServerType = 144;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "PlayerCount" )]
    public const int PlayerCount = 145;
    /// <summary>
    /// ServerRefresh is 42 and ServerConnect is 73, so the server actions are spread across
    /// unrelated ids.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ServerRefresh" )]
    public const int ServerRefresh = 42;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ServerConnect" )]
    public const int ServerConnect = 73;
    /// <summary>
    /// ExitMenu is 93 and is distinct from ExitGame at 69.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ExitMenu" )]
    public const int ExitMenu = 93;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "RestoreDefaultSettings" )]
    public const int RestoreDefaultSettings = 146;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Tutorial" )]
    public const int Tutorial = 147;
    /// <summary>
    /// ZoomOut's 149 is the highest id here, and ids 125 and 126 below this run are unused.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ZoomIn" )]
    public const int ZoomIn = 148;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "ZoomOut" )]
    public const int ZoomOut = 149;
    /// <summary>
    /// HotKey1 to HotKey7 hold 50 to 56, so HotKeyN equals 49 + N; for example, HotKey3 is 52.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey1" )]
    public const int HotKey1 = 50;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey2" )]
    public const int HotKey2 = 51;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey3" )]
    public const int HotKey3 = 52;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey4" )]
    public const int HotKey4 = 53;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey5" )]
    public const int HotKey5 = 54;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey6" )]
    public const int HotKey6 = 55;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "HotKeys", friendlyName = "HotKey7" )]
    public const int HotKey7 = 56;
    /// <summary>
    /// Category names such as Category0 are attribute metadata only and change nothing about the
    /// value.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ServerModeLeft" )]
    public const int ServerModeLeft = 71;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ServerModeRight" )]
    public const int ServerModeRight = 72;
    /// <summary>
    /// SortingServers is 47, next to Chat (46) and StartProfile (48), although these come from
    /// different parts of the list.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "SortingServers" )]
    public const int SortingServers = 47;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "WorldTabLeft" )]
    public const int WorldTabLeft = 74;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "WorldTabRight" )]
    public const int WorldTabRight = 75;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "LandTypeModeLeft" )]
    public const int LandTypeModeLeft = 76;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "LandTypeModeRight" )]
    public const int LandTypeModeRight = 77;
    /// <summary>
    /// WorldStart is 78, following the LandTypeMode pair at 76 and 77.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "WorldStart" )]
    public const int WorldStart = 78;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "StartProfile" )]
    public const int StartProfile = 48;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "DeleteProfile" )]
    public const int DeleteProfile = 70;
    /// <summary>
    /// Start is 21, right after Back's 20 even though the two are declared far apart.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Start" )]
    public const int Start = 21;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CharacterChoiceStart" )]
    public const int CharacterChoiceStart = 79;
    /// <summary>
    /// CharacterChoiceStart and CharacterChoiceBack take 79 and 80.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CharacterChoiceBack" )]
    public const int CharacterChoiceBack = 80;
    /// <summary>
    /// VolumeUp is 83 and VolumeDown is 84.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "VolumeUp" )]
    public const int VolumeUp = 83;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "VolumeDown" )]
    public const int VolumeDown = 84;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ServerSettingsLaunch" )]
    public const int ServerSettingsLaunch = 85;
    /// <summary>
    /// KeybordSelectorLeft is 86 and KeybordSelectorRight is 87; Left holds the lower id in this
    /// pair.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "KeybordSelectorLeft" )]
    public const int KeybordSelectorLeft = 86;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "KeybordSelectorRight" )]
    public const int KeybordSelectorRight = 87;
    /// <summary>
    /// ControlsDefault, ControlsSave, ControlsScrollDown and ControlsScrollUp run from 88 to 91.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ControlsDefault" )]
    public const int ControlsDefault = 88;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ControlsSave" )]
    public const int ControlsSave = 89;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ControlsScrollDown" )]
    public const int ControlsScrollDown = 90;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ControlsScrollUp" )]
    public const int ControlsScrollUp = 91;
    /// <summary>
    /// CallMap is 94 and Stamina is 95; ids 92 and 96 are held by no constant.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CallMap" )]
    public const int CallMap = 94;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Stamina" )]
    public const int Stamina = 95;
    /// <summary>
    /// Victory is 115 and DungeonMap is 119; 116 is unused.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Victory" )]
    public const int Victory = 115;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "DungeonMap" )]
    public const int DungeonMap = 119;
    /// <summary>
    /// Defence through Teleport hold 1 to 9 in declaration order, while Use, declared after them,
    /// holds 0, the lowest id here.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Defence" )]
    public const int Defence = 1;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Attack" )]
    public const int Attack = 2;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Make" )]
    public const int Make = 3;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Pickup" )]
    public const int Pickup = 4;
    /// <summary>
    /// The four move directions are separate actions with ids 5 to 8, one per direction.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "MoveLeft" )]
    public const int MoveLeft = 5;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "MoveRight" )]
    public const int MoveRight = 6;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "MoveUp" )]
    public const int MoveUp = 7;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "MoveDown" )]
    public const int MoveDown = 8;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Teleport" )]
    public const int Teleport = 9;
    /// <summary>
    /// 0 is also the default value of an int, so an id field left unset reads as Use rather than as
    /// no action.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Use" )]
    public const int Use = 0;
    /// <summary>
    /// Inventory through ChangeWeapon continue the run from 10 to 14, and ids 15 to 18 are held by
    /// nothing here.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Inventory" )]
    public const int Inventory = 10;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Hero" )]
    public const int Hero = 11;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Tasks" )]
    public const int Tasks = 12;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CallDragon" )]
    public const int CallDragon = 13;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "ChangeWeapon" )]
    public const int ChangeWeapon = 14;
    /// <summary>
    /// Chat (46) is in Category0, while the chat history actions sit in their own Chat category.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Chat" )]
    public const int Chat = 46;
    /// <summary>
    /// Skills and Journal take 128 and 129, after NavigateInFilterRight at 127.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Skills" )]
    public const int Skills = 128;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "Journal" )]
    public const int Journal = 129;
    /// <summary>
    /// CraftSelectorRight (108) holds a lower id than CraftSelectorLeft (109), as do the CastleTab
    /// and MinibuildTab pairs, but the HeroTab and Select pairs put Left first.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CraftSelectorRight" )]
    public const int CraftSelectorRight = 108;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CraftSelectorLeft" )]
    public const int CraftSelectorLeft = 109;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CastleTabRight" )]
    public const int CastleTabRight = 110;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category0", friendlyName = "CastleTabLeft" )]
    public const int CastleTabLeft = 111;
    /// <summary>
    /// MinibuildTabRight, MinibuildingTabLeft and Build are the only Category1 members. The two tab
    /// names differ in stem, though their ids are 112 and 113.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category1", friendlyName = "MinibuildTabRight" )]
    public const int MinibuildTabRight = 112;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category1", friendlyName = "MinibuildingTabLeft" )]
    public const int MinibuildingTabLeft = 113;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Category1", friendlyName = "Build" )]
    public const int Build = 118;
    /// <summary>
    /// ChatHistoryUp and ChatHistoryDown (122, 123) are the only members of the Chat category.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Chat", friendlyName = "ChatHistoryUp" )]
    public const int ChatHistoryUp = 122;
    [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Chat", friendlyName = "ChatHistoryDown" )]
    public const int ChatHistoryDown = 123;
}
