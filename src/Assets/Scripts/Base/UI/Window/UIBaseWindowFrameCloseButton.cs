/*
 * Surrounds a window-sized opening with four large trigger colliders, so a click anywhere outside
 * the window closes it. Start creates the four child buttons and sizes and places their colliders
 * around WindowSize. Only then does it subscribe OnButtonClicked, which closes the UIBaseWindow
 * found on this object or above it.
 */
using UnityEngine;

/**
 * 
 * ウィンドウ枠のサイズを決めた上でボタンをセットアップする。
 * 
 * 
 */
public class 
UIBaseWindowFrameCloseButton : MonoBehaviour
{
    /**
     * ボタンのサイズは大きくしておく。
     * 
     * 
     */
    private const float BUTTON_SIZE = 3000.0f;
    
    /// <summary>
    /// Collider centers are moved this far along local z, and their z size is 0, so each collider
    /// is a flat plate set off from the window plane.
    /// </summary>
    private const float BUTTON_Z_OFFSET = -900.0f;
    
    
    /**
     * ウィンドウ枠のサイズ。
     * 
     * 
     */
    [SerializeField]
    private Vector2 m_WindowSize = new Vector2(800.0f, 600.0f);
    
    /**
     * ウィンドウ枠のサイズ。
     * 
     * 
     */
    public Vector2 WindowSize { get { return m_WindowSize; } }

    
    /**
     * 背景を囲むボタン配列。
     * 
     * 上、下、左、右の順。
     * 
     * 
     */
    public UIBaseButton[] Buttons { get; private set; }
    
    
    void
    Start()
    {
        // 背景を囲むボタンを作る。
        CreateButtons();
        
        // ボタンを配置する。
        ArrangeButtons();
        
        
        // Subscribing has to follow CreateButtons, since Buttons stays null until then.
        for(int i_button_index = 0 ; i_button_index < Buttons.Length ; i_button_index++)
        {
            Buttons[i_button_index].OnButtonClick += OnButtonClicked;
        }
    }
    
    
    /**
     * ボタンを作る。
     * 
     * 
     */
    private void
    CreateButtons()
    {
        // 背景を囲むボタンを作る。
        // 上、下、左、右の順。
        Buttons = new UIBaseButton[4];
        // Exactly four buttons are made; ArrangeButtons relies on indices 0 to 3.
        for(int i_button_index = 0 ; i_button_index < 4 ; i_button_index++)
        {
            // ボタンを作る。
            GameObject i_button_object = new GameObject("Background Close Button");
            
            // 位置合わせ
            Transform i_button_transform = i_button_object.GetComponent<Transform>();
            
            // Parenting and then resetting local position and scale puts each collider in this
            // object's local space, so the sizes set later are in those units.
            i_button_transform.parent           = this.GetComponent<Transform>();
            i_button_transform.localPosition    = Vector3.zero;
            i_button_transform.localScale       = Vector3.one;
            
            
            // ボタンらしくする。
            BoxCollider i_collider  = i_button_object.AddComponent<BoxCollider>();
            i_collider.isTrigger    = true;
            
            Buttons[i_button_index] = i_button_object.AddComponent<UIBaseButton>();
        }
    }

    
    /**
     * ボタンを配置する。
     * 
     * 
     */
    private void
    ArrangeButtons()
    {
        // ウィンドウとボタンが空けるサイズは同じにしないと、ボタンとしての役割を果たせない。
        // RayCastで付き抜けてしまう。
        float i_horizontal_distance = (BUTTON_SIZE - WindowSize.x) * 0.5f;
        float i_vertical_distance   = (BUTTON_SIZE - WindowSize.y) * 0.5f;
        // With the default 800x600 window: horizontal distance (3000-800)/2 = 1100, vertical
        // (3000-600)/2 = 1200, x offset (800+1100)/2 = 950, y offset (600+1200)/2 = 900.
        float i_button_x_offset     = (WindowSize.x + i_horizontal_distance) * 0.5f;
        float i_button_y_offset     = (WindowSize.y + i_vertical_distance) * 0.5f;
        
        
        // キャッシュしておく。
        BoxCollider i_collider_top      = Buttons[0].GetComponent<BoxCollider>();
        BoxCollider i_collider_bottom   = Buttons[1].GetComponent<BoxCollider>();
        BoxCollider i_collider_right    = Buttons[2].GetComponent<BoxCollider>();
        BoxCollider i_collider_left     = Buttons[3].GetComponent<BoxCollider>();
        
        
        // The top and bottom strips span the full width and the side strips only the window
        // height, so none overlap; with 800x600 the top strip covers y 300 to 1500 and the right
        // strip x 400 to 1500.
        i_collider_top.size     = new Vector3(BUTTON_SIZE, i_vertical_distance);
        i_collider_bottom.size  = new Vector3(BUTTON_SIZE, i_vertical_distance);
        i_collider_right.size   = new Vector3(i_horizontal_distance, WindowSize.y);
        i_collider_left.size    = new Vector3(i_horizontal_distance, WindowSize.y);
        
        
        // Index 2 is placed at +x and index 3 at -x.
        i_collider_top.center       = new Vector3(0.0f, i_button_y_offset, BUTTON_Z_OFFSET);
        i_collider_bottom.center    = new Vector3(0.0f, -i_button_y_offset, BUTTON_Z_OFFSET);
        i_collider_right.center     = new Vector3(i_button_x_offset, 0.0f, BUTTON_Z_OFFSET);
        i_collider_left.center      = new Vector3(-i_button_x_offset, 0.0f, BUTTON_Z_OFFSET);
    }

    
    /**
     * ウィンドウを閉じる。
     * 
     * 
     */
    private void
    OnButtonClicked(UIBaseControl sender)
    {
        // コールバックの設定先は、子必要。
        // 親を設定しても、ウィンドウ枠を消す時にゲームオブジェクト一緒に消えるので、
        // コールバックの設定に失敗する。
        
        UIBaseWindow window = this.GetComponent<UIBaseWindow>();
        // The window is looked up at click time; if none is found, the click does nothing.
        if(window == null)
        {
            window = this.GetComponentInParent<UIBaseWindow>();
        }
        
        if(window != null)
        {
            window.Close();
        }
    }
    
    
    /**
     * テスト用のGizmo描画。
     * 
     * 画面範囲の描画。
     * 
     */
    private void
    OnDrawGizmosSelected()
    {
        // こちらは、Awakeもないので、外から設定してもらう必要がある。
        var transform   = this.GetComponent<Transform>();
        
        Gizmos.color    = Color.magenta;
        
        // Both outlines use the world position, raw sizes and the default gizmo matrix, so they
        // ignore the object's rotation and scale.
        var cube_position   = transform.position;
        Gizmos.DrawWireCube(cube_position, new Vector3(BUTTON_SIZE, BUTTON_SIZE));
        
        
        cube_position   = transform.position;
        Gizmos.DrawWireCube(cube_position, WindowSize);
    }
}
