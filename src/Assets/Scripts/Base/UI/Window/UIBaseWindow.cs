using UnityEngine;

/// <summary>
/// ウィンドウを開く時に渡すコンテキスト。
/// ウィンドウ毎に派生クラスを作る形でも良い。
/// 
/// ex) 
/// class HelpContext : WindowContext
/// {
///     //表示するページ
///     public string Page;
/// }
/// </summary>
public abstract class WindowContext
{
    /// <summary>
    /// 対象ウィンドウが開くことができる状態かどうか。
    /// </summary>
    public abstract bool IsValid();
}
