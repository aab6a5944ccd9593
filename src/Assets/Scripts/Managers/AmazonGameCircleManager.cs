/// Amazon GameCircle (Amazon devices) sign-in: a service of another platform, so it has no part on this one.
public class AmazonGameCircleManager : BaseManager
{
}
