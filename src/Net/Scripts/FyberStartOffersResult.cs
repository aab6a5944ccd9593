public enum FyberStartOffersResult
{
   OK,
   Aborted,
   Error,
}
