public enum FyberRequestOffersResult
{
   OffersAvailable,
   NoOffers,
   Error,
}
