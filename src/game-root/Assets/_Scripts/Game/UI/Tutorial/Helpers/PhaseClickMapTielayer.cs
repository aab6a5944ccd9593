/*
 * Tutorial click step on the map. For a given mine group, it picks the first tie layer whose route
 * is one of the train routes of the group's active mine, and uses the map camera. Before the click
 * is awaited, StartAction runs FindTarget again and pans the map camera to that object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PhaseClickMapTielayer : PhaseClick {
    private int m_MineGroupId;
    public PhaseClickMapTielayer(int mineGroupId){
        this.m_MineGroupId = mineGroupId;
    }

    protected override GameObject FindTarget() {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null) {
            // Only train routes take part; other route kinds in the active mine are filtered out
            // before the tie layers are matched by route id.
            List<TrainRouteLogic> routes = new List<TrainRouteLogic>(
                from r in mineGroup.ActiveMine.Routes
                where r is TrainRouteLogic
                select r as TrainRouteLogic);
            if (routes.Count > 0) {
                TieLayer tielayer = TransportManager.Instance.Tielayers.FirstOrDefault((TieLayer t) =>
                    routes.Any((TrainRouteLogic r) => r.Id == t.Route.Id));
                if (tielayer != null) {
                    return tielayer.gameObject;
                }
                return null;
            }
        }
        return null;
    }
    protected override Camera FindCamera() {
        return GameManager.Instance.m_MapCamera.m_CameraComponent;
    }
    protected override void StartAction() {
        GameObject target = FindTarget();
        if (target != null)
            GameManager.Instance.m_MapCamera.StartFocusing(target.transform.position);
    }
}
