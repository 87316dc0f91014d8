using UnityEngine;

/// <summary>
/// 战斗消除棋盘
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public bool isOperation = false;    //等待Boss反击时不能操作
}
