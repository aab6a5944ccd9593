/*
 * Points a tutorial click on the map at the first transport that runs on any route of the given
 * mine group's active mine. The target is the first segment of that transport's view.
 */
using System.Linq;
using UnityEngine;

public class PhaseClickMapTransport : PhaseClick{
    private int m_MineGroupId;
    public PhaseClickMapTransport(int mineGroupId){
        this.m_MineGroupId = mineGroupId;
    }
    protected override GameObject FindTarget(){
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null){
            TransportLogic transport = TransportManager.Instance.Transport.FirstOrDefault(
                t => t.Route != null && mineGroup.ActiveMine.Routes.Any(r => r == t.Route));
            // A transport with no view, or a view with no segments, gives no target, the same as
            // when no transport matches.
            if (transport != null && transport.View != null && transport.View.Segments.Count > 0){
                return transport.View.Segments[0].gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera() => GameManager.Instance.m_MapCamera.m_CameraComponent;
}
