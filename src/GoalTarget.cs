/// <summary>
/// NotAssign is -1 so that Score and the other goals index PopupOneCoinChallengeStart.ObjsTargetImage from 0.
/// </summary>
public enum GoalTarget
{
    NotAssign = -1,
    Score,
    BringDown,
    SweetRoad,
    RescueVS,
    RescueMouse,
    RescueGingerMan,
    Jelly,
    Digging,
}
