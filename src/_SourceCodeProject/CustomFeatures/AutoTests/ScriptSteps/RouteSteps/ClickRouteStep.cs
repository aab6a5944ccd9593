/*
 * A script step that clicks the builder transport working on a given route id, searching tielayers
 * before katers.
 */
using System.Collections;
using System.Linq;

public class ClickOnRouteBuilderTransport : Drameren.AutoTests.AbstractScriptStep
{
    private int m_RouteId;

    public ClickOnRouteBuilderTransport(int route)
    {
        m_RouteId = route;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // Tielayers are searched first; when both lists match, the tielayer wins.
        ITestScriptEntity builderTransport = TransportManager.Instance.Tielayers.FirstOrDefault(t => t.Route.Id == m_RouteId);
        if (builderTransport == null)
        {
            builderTransport = TransportManager.Instance.Katers.FirstOrDefault(t => t.Route.Id == m_RouteId);
        }
        
        if (builderTransport != null)
        {
            // CallEvent's result is ignored; finding a builder is enough for success.
            builderTransport.CallEvent(ComponentId.Own, UIEventId.OnClick);
            IsSucceeded = true;
        }
        else
        {
            IsSucceeded = false;
            FailMessage = "Cant find builder for route " + m_RouteId;
        }
    }
}
