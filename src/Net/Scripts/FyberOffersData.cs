/// The kinds of video offers, by the offer ids FyberManager knows.
public static class FyberOffersData
{
   public static class FyberVideoType
   {
      public const int MineAdminHelper = FyberManager.MINE_ADMIN_OFFER_ID;
      public const int MapEventHelper = FyberManager.MAP_EVENT_OFFER_ID;
   }
}
