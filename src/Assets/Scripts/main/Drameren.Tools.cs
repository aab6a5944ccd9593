/*
 * Static helpers for a Unity game. They cover paying and rewarding the player, time and number
 * formatting, and creating or destroying scene objects. Costs and rewards travel as Pay values,
 * which hold game money, real money, experience, city reputations and item amounts.
 * GetWithdrawLack and the CanWithdraw/CheckPayWithdraw checks compare a Pay against the
 * PlayerProfileManager and InventoryManager singletons. CheckWithdraw turns any shortfall into a
 * bank, tiny-shop or info window. PurchaseItem runs the checks, then Withdraw, a statistics
 * report, and Deposit of the bought item, in that order. Rapid prices combine ExtractRapidPrice
 * and GetRapidFactor, both driven by values read from GameManager's global parameters.
 */
namespace Drameren
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Text;
    using Gi;
    using UnityEngine;

    /// <summary>
    /// Holds no instance state. Every member is static and reads or changes game state only through
    /// the singleton managers it calls.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Returns the token exactly as the Android proxy exposes it; it is not validated or cached
        /// here.
        /// </summary>
        public static string GetDevicePushToken()
        {
            return DaltariaProxyAndroid.PushToken;
        }
        /// <summary>
        /// Calls the static Java method GetInstallReferrer through Unity's JNI bridge. A null Java
        /// result comes back as an empty string. Any exception, such as the class missing on a
        /// non-Android player, is logged and also yields an empty string, so callers never get
        /// null.
        /// </summary>
        public static string GetInstallReferrer()
        {
            try
            {
                AndroidJavaClass class2 = new AndroidJavaClass("com.talritec.drameren.tools.Tools");
                string str = class2.CallStatic<string>("GetInstallReferrer", new object[0]);
                return (str ?? string.Empty);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return string.Empty;
        }


        /// <summary>
        /// The using block disposes the AndroidJavaClass wrapper once the static Java Crash method
        /// returns. No exception handling is applied, so failures of the bridge propagate to the
        /// caller.
        /// </summary>
        public static void Crash()
        {
            using (AndroidJavaClass class2 = new AndroidJavaClass("com.talritec.drameren.tools.Tools"))
            {
                class2.CallStatic("Crash", new object[0]);
            }
        }


        /// <summary>
        /// Linear interpolation with no clamping. For example, progress 0.25 from 10 to 30 gives
        /// 0.25*20+10 = 15. Progress outside 0..1 extrapolates, so -0.5 gives 0.
        /// </summary>
        public static float MapFloatToIntervalLinear(float progress, float from, float to)
        {
            return (((progress * (to - from)) + from));
        }
        /// <summary>
        /// Passing a context object makes the Unity console link the message to that object.
        /// </summary>
        public static void DebugLog(string message, UnityEngine.Object context)
        {
            UnityEngine.Debug.Log(message, context);
        }
        /// <summary>
        /// Only red, green and blue are written, as two uppercase hex digits each; alpha is dropped
        /// and no '#' prefix is added. For example, (255,128,0,x) gives "FF8000".
        /// </summary>
        public static string ColorToHex(Color32 color)
        {
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            return hex;
        }
        public const long SECONDS_PER_HOUR = 3600;
        /// <summary>
        /// 3600 * 24 = 86400 seconds.
        /// </summary>
        public const long SECONDS_PER_DAY = SECONDS_PER_HOUR * 24;

        /// <summary>
        /// Kept with DateTimeKind.Utc so that subtracting it from DateTime.UtcNow gives elapsed
        /// seconds since the epoch.
        /// </summary>
        private static readonly System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        public static long GetUnixTimeInSeconds()
        {
            // The cast truncates fractional seconds toward zero.
            return ((long)(DateTime.UtcNow - UnixEpoch).TotalSeconds);
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a local-time argument is measured as if it were
        /// UTC. Pass UTC values to get a true epoch offset.
        /// </summary>
        public static long GetUnixTimeInSeconds(System.DateTime time)
        {
            return ((long)(time - UnixEpoch).TotalSeconds);
        }

        public static byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }
        public static string GetString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Children are first copied into an array, because destroying them while enumerating the
        /// transform would change the collection being walked. This matters most in edit mode,
        /// where Destroy below deletes at once.
        /// </summary>
        public static void DestroyAllChildren(UnityEngine.Transform transform)
        {
            GameObject[] gameObjects = (from child in transform.Cast<Transform>() select child.gameObject).ToArray();
            foreach (var child in gameObjects)
            {
                // Deactivating first hides each child immediately. In play mode Object.Destroy
                // only takes effect at the end of the frame, so without this the child would stay
                // visible and active until then.
                child.SetActive(false);
                Destroy(child);
            }
        }
        /// <summary>
        /// Same as the Transform overload, reading the children from the GameObject's transform.
        /// </summary>
        public static void DestroyAllChildren(UnityEngine.GameObject gameobject)
        {
            GameObject[] gameObjects = (from child in gameobject.transform.Cast<Transform>() select child.gameObject).ToArray();
            foreach (var child in gameObjects)
            {
                child.SetActive(false);
                Destroy(child);
            }
        }
        /// <summary>
        /// A null or already-destroyed object is ignored. In play mode the deferred Object.Destroy
        /// is used. Outside play mode, as in editor scripts, DestroyImmediate is needed because
        /// deferred destruction is not processed there.
        /// </summary>
        public static void Destroy(UnityEngine.Object obj)
        {
            if (obj != null)
            {
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(obj);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(obj);
                }
            }
        }

        /// <summary>
        /// Returns the loaded prefab, not an instance. A non-zero id is zero-padded to six digits,
        /// so 42 loads "Prefabs/TransportObjects/000042". If that load fails or the id is 0, the
        /// prefab named by defaultTransportName in the same folder is tried. The result is null
        /// when neither exists.
        /// </summary>
        public static GameObject CreateTransportPrefab(int transportId, string defaultTransportName)
        {
            string path = String.Empty;
            GameObject p = null;
            if ((transportId != 0) && (p == null))
            {
                path = "Prefabs/TransportObjects/" + transportId.ToString("D6");
                p = DynamicContentProvider.Load(path) as GameObject;
            }

            if (p == null)
            {
                p = DynamicContentProvider.Load("Prefabs/TransportObjects/" + defaultTransportName) as GameObject;
            }

            return p;
        }

        /// <summary>
        /// Widens to long and uses the same shortening as NumberToShortSymbolString.
        /// </summary>
        public static string IntToShortSymbolString(int number, int stringSize = 4)
        {
            return NumberToShortSymbolString(number, stringSize);
        }

        /// <summary>
        /// Any size below 4 is raised to 4. Only the digits of the absolute value are counted, so a
        /// minus sign is extra to stringSize.
        /// </summary>
        public static string NumberToShortSymbolString(long number, int stringSize = 4)
        {
            stringSize = Mathf.Max(stringSize, 4);
            long num2 = (number > 0) ? number : -number;
            int num = 0;
            // If the digits fit, the number is returned unchanged: 1234 with size 4 gives "1234".
            // Otherwise one character is reserved for the suffix. Each division by 1000 truncates
            // and moves up one suffix. For 12345: size becomes 3, 12345 → 12, and the result is
            // "12k". For 1234567: 1234567 → 1234, still four digits, → 1, and the result is "1M".
            if (num2.ToString().Length > stringSize)
            {
                stringSize--;
                while (num2.ToString().Length > stringSize)
                {
                    num2 = num2 / 1000L;
                    num++;
                }
            }
            string str = null;
            switch (num)
            {
                case 0:
                    str = string.Empty;
                    break;

                case 1:
                    str = "k";
                    break;

                case 2:
                    str = "M";
                    break;

                case 3:
                    str = "G";
                    break;

                case 4:
                    str = "T";
                    break;

                case 5:
                    str = "P";
                    break;

                case 6:
                    str = "E";
                    break;

                case 7:
                    str = "Z";
                    break;

                case 8:
                    str = "Y";
                    break;

                // More than eight divisions, which would need a number beyond the eight listed
                // suffixes, gets "+".
                default:
                    str = "+";
                    break;
            }
            // Restores the sign. Zero stays zero because only positive inputs keep num2 as is, and
            // negating 0 changes nothing.
            num2 = (number > 0) ? num2 : -num2;

            return (num2.ToString() + str);
        }

        /// <summary>
        /// Returns null when the prefab is null or instantiation fails. With a parent, the instance
        /// is reparented, which keeps its world position. Its localPosition is then overwritten
        /// with the given position, so position is always relative to the parent, or to world space
        /// without one.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, GameObject parent, Vector3 position, HideFlags flags = HideFlags.None)
        {
            if (prefab != null)
            {
                GameObject instance = UnityEngine.Object.Instantiate<GameObject>(prefab) as GameObject;
                if (instance != null)
                {
                    if (parent != null)
                    {
                        instance.transform.parent = parent.transform;
                    }
                    instance.transform.localPosition = position;
                    // The caller's HideFlags apply only to the root instance, not to its children.
                    instance.hideFlags = flags;
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards the parent's Transform to the overload below, so no position or flags are set
        /// beyond what that overload does.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, GameObject parent)
        {
            return Instantiate(prefab, parent.GetComponent<Transform>());
        }

        /// <summary>
        /// When a parent is given, the instance takes the parent's own localScale as its local
        /// scale, not the parent's world scale.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            if (prefab != null)
            {
                GameObject instance = UnityEngine.Object.Instantiate<GameObject>(prefab) as GameObject;
                if (instance != null)
                {
                    if (parent != null)
                    {
                        instance.transform.parent = parent;
                        instance.transform.localScale = parent.localScale;
                    }
                    // Reparenting keeps the world position. This line then copies that world
                    // position into localPosition, which moves the instance by the parent's offset
                    // when one was set. For example, a prefab at the origin under a parent at
                    // (10,0,0) keeps world (0,0,0) after reparenting. Setting localPosition to
                    // (0,0,0) then places it at about (10,0,0), depending on the parent's rotation
                    // and scale.
                    instance.transform.localPosition = instance.transform.position;
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// Fractional seconds survive TimeSpan.FromSeconds but are not shown, because only whole
        /// Seconds are printed.
        /// </summary>
        public static string GetTimeBankFormat(double seconds)
        {
            return GetTimeBankFormat(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Minutes and seconds are always shown, two digits each. Hours are added only when
        /// non-zero, and days only when at least one, followed by the localized day label. For
        /// example, 3725 s gives "01:02:05" and 90061 s gives "01&lt;day&gt; 01:01:01". Because
        /// hours are checked alone, 86465 s gives "01&lt;day&gt; 01:05" with no hours segment.
        /// </summary>
        public static string GetTimeBankFormat(TimeSpan timeSpan)
        {
            string result = string.Empty;
            if (timeSpan.Days > 0)
            {
                result += timeSpan.Days.ToString("00") + LocMan.m_Time.m_Day + " ";
            }
            if (timeSpan.Hours > 0)
            {
                result += timeSpan.Hours.ToString("00") + ":";
            }
            result += timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
            return result;
        }

        public static string GetTimeFormat2(double seconds)
        {
            return GetTimeFormat2(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Builds the span from whole seconds. Values over a day roll into Days in the TimeSpan
        /// constructor.
        /// </summary>
        public static string GetTimeFormat2(int seconds)
        {
            return GetTimeFormat2(new TimeSpan(0, 0, seconds));
        }

        /// <summary>
        /// The cast truncates, so 59.9 s is formatted as 59 s.
        /// </summary>
        public static string GetTimeFormat2(float seconds)
        {
            return GetTimeFormat2((int)seconds);
        }

        /// <summary>
        /// Shows only the two largest units, chosen by the largest non-zero one, each padded to two
        /// digits and followed by its localized label. For example, 90061 s gives days and hours
        /// "01 01", 3725 s gives hours and minutes "01 02", and 65 s gives "01 05" as minutes and
        /// seconds. Smaller units are dropped, not rounded.
        /// </summary>
        public static string GetTimeFormat2(TimeSpan timeSpan)
        {
            string result = string.Empty;

            if (timeSpan.Days > 0)
            {
                result = String.Format("{0:00}{1} {2:00}{3}", timeSpan.Days, LocMan.m_Time.m_Day, timeSpan.Hours, LocMan.m_Time.m_Hour);
            }
            else if (timeSpan.Hours > 0)
            {
                result = String.Format("{0:00}{1} {2:00}{3}", timeSpan.Hours, LocMan.m_Time.m_Hour, timeSpan.Minutes, LocMan.m_Time.m_Minute);
            }
            else
            {
                result = String.Format("{0:00}{1} {2:00}{3}", timeSpan.Minutes, LocMan.m_Time.m_Minute, timeSpan.Seconds, LocMan.m_Time.m_Second);
            }
            return result;
        }

        /// <summary>
        /// Truncates the float to whole seconds before formatting.
        /// </summary>
        public static string GetHHMMSStime(float seconds)
        {
            return GetHHMMSStime(new TimeSpan(0, 0, (int)seconds));
        }

        /// <summary>
        /// Days are folded into the hour count instead of shown separately. For example, 90061 s
        /// gives "25:01:01". D2 is a minimum width, so 100 hours prints as "100".
        /// </summary>
        public static string GetHHMMSStime(TimeSpan timeSpan)
        {
            string result = String.Empty;

            if (timeSpan.Days > 0)
            {
                result = String.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                result = String.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }

            return result;
        }

        /// <summary>
        /// Truncates to whole seconds; seconds are then dropped entirely from the output.
        /// </summary>
        public static string GetHHMMtime(float seconds)
        {
            return GetHHMMtime(new TimeSpan(0, 0, (int)seconds));
        }

        /// <summary>
        /// Like GetHHMMSStime without the seconds. For example, 90061 s gives "25:01".
        /// </summary>
        public static string GetHHMMtime(TimeSpan timeSpan)
        {

            string result = String.Empty;
            if (timeSpan.Days > 0)
            {
                result = String.Format("{0:D2}:{1:D2}", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes);
            }
            else
            {
                result = String.Format("{0:D2}:{1:D2}", timeSpan.Hours, timeSpan.Minutes);
            }

            return result;
        }

        /// <summary>
        /// Returns false on the first shortfall. An item whose inventory slot is null is skipped,
        /// so it never blocks the withdrawal. A null item list checks money only.
        /// </summary>
        public static bool CanWithdraw(Pay pay)
        {
            if (PlayerProfileManager.Instance.MoneyGame < pay.m_GameMoney)
            {
                return false;
            }
            if (PlayerProfileManager.Instance.MoneyReal < pay.m_RealMoney)
            {
                return false;
            }
            if (pay.m_Items != null)
            {
                foreach (ItemPrice price in pay.m_Items)
                {
                    InventorySlot slot = InventoryManager.Instance.GetSlot(price.m_ItemId);
                    if (slot == null)
                    {
                        continue;
                    }
                    if (slot.Amount < price.m_Amount)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Selects which single resource of basePay a rapid completion costs, from how much time
        /// remains. Each tier threshold comes from a global parameter, defaulting to 0, and the
        /// tiers are tested in order, so the first threshold that the remaining minutes fall under
        /// wins. Within a tier the first resource present in its preference order is copied. The
        /// amount stays unscaled here; EvaluateRapidPrice scales it. An empty basePay yields an
        /// empty result.
        /// </summary>
        public static Pay ExtractRapidPrice(Pay basePay, float remainingTime, bool onlyPaidRapid)
        {
            Pay result = new Pay();

            bool hasRealMoney = basePay.m_RealMoney > 0;

            bool hasGameMoney = basePay.m_GameMoney > 0;

            // m_Items counts only when non-null and non-empty.
            bool hasItems = (basePay.m_Items != null) && (basePay.m_Items.Count() > 0);

            // remainingTime is divided by 60 before being compared to the thresholds.
            float remainingMinutes = remainingTime / 60;

            float rapidFreeMinutes = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ChangeResourceFree, 0);

            float rapidCoalMinutes = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ChangeResourceCoal, 0);

            float rapidSilverMinutes = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ChangeResourceSilver, 0);

            // Under the free threshold the result stays an empty Pay, unless onlyPaidRapid asks
            // for a paid price anyway. In that case items are preferred, then game money, then
            // real money, as in the next tier.
            if (remainingMinutes < rapidFreeMinutes)
            {
                if (onlyPaidRapid)
                {
                    if (hasItems)
                    {
                        // Assigns the same collection object as basePay, so the result shares its
                        // item list rather than holding a copy.
                        result.m_Items = basePay.m_Items;
                    }
                    else if (hasGameMoney)
                    {
                        result.m_GameMoney = basePay.m_GameMoney;
                    }
                    else if (hasRealMoney)
                    {
                        result.m_RealMoney = basePay.m_RealMoney;
                    }
                }
            }
            else if (remainingMinutes < rapidCoalMinutes)
            {
                if (hasItems)
                {
                    result.m_Items = basePay.m_Items;
                }
                else if (hasGameMoney)
                {
                    result.m_GameMoney = basePay.m_GameMoney;
                }
                else if (hasRealMoney)
                {
                    result.m_RealMoney = basePay.m_RealMoney;
                }
            }
            else if (remainingMinutes < rapidSilverMinutes)
            {
                if (hasGameMoney)
                {
                    result.m_GameMoney = basePay.m_GameMoney;
                }
                else if (hasRealMoney)
                {
                    result.m_RealMoney = basePay.m_RealMoney;
                }
                else if (hasItems)
                {
                    result.m_Items = basePay.m_Items;
                }
            }
            else
            {
                // At or beyond every threshold real money is preferred, then game money, then
                // items.
                if (hasRealMoney)
                {
                    result.m_RealMoney = basePay.m_RealMoney;
                }
                else if (hasGameMoney)
                {
                    result.m_GameMoney = basePay.m_GameMoney;
                }
                else if (hasItems)
                {
                    result.m_Items = basePay.m_Items;
                }
            }
            return result;
        }

        /// <summary>
        /// Rounds the remaining time up to a whole number of refresh periods and expresses it as a
        /// fraction of baseTime. The period is at least 1 even if the parameter is 0 or missing.
        /// For example, a period of 60, remaining 150 and base 300 gives ceil(2.5)=3, 3*60=180, and
        /// 180/300=0.6. The multiplication is in int, and the division by baseTime is in float.
        /// </summary>
        public static float GetRapidFactor(float remainingTime, float baseTime)
        {
            float factor = 1.0f;

            int resourceRefreshTime = Mathf.Max(1, GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ResourceRefreshRates, 0));
            factor = Mathf.CeilToInt(remainingTime / resourceRefreshTime) * resourceRefreshTime / baseTime;

            return factor;
        }

        /// <summary>
        /// Picks the currency with ExtractRapidPrice, then scales it by GetRapidFactor through
        /// Pay.Multiply with a second factor of 1.0.
        /// </summary>
        public static Pay EvaluateRapidPrice(Pay basePay, float remainingTime, float baseTime, bool onlyPaidRapid)
        {
            Pay rapidPay = ExtractRapidPrice(basePay, remainingTime, onlyPaidRapid);
            float factor = GetRapidFactor(remainingTime, baseTime);
            return Pay.Multiply(rapidPay, factor, 1.0f);
        }

        /// <summary>
        /// Returns true only when nothing is lacking. Otherwise it opens exactly one window or runs
        /// the fallback, then returns false. Game-money shortage takes precedence over real-money
        /// shortage, and both take precedence over items. The two bank-window calls differ only in
        /// their second flag.
        /// </summary>
        public static bool CheckWithdraw(Pay pay, string shopPurposeNameKey = null, string shopPurposeDetailNameKey = null, System.Action continueAction = null, System.Action<List<ItemPrice>> lackFallbackOverride = null, object minishopSearchObject = null)
        {
            Pay pay2 = Tools.GetWithdrawLack(pay);
            if (pay2.m_GameMoney > 0)
            {
                WindowsManager.Instance.OpenWindow("UIBankWindow", true, false, false);
                return false;
            }
            if (pay2.m_RealMoney > 0)
            {
                WindowsManager.Instance.OpenWindow("UIBankWindow", false, false, false);
                return false;
            }
            // GetWithdrawLack always supplies a non-null item list, so Any() is valid even when
            // pay.m_Items was null.
            if (pay2.m_Items.Any())
            {
                ItemManager instance = PrefabData<ItemManager>.Instance;
                MinishopItem minishopItem = null;
                // Stops at the first lacking item that has a known minishop entry; later lacking
                // items are not considered for the shop.
                foreach (ItemPrice itemPrice in pay2.m_Items)
                {
                    BaseItem item = instance.GetItem(itemPrice.m_ItemId);
                    if (item != null)
                    {
                        minishopItem = (instance.GetItem(item.m_MinishopItemId) as MinishopItem);
                        if (minishopItem != null)
                        {
                            break;
                        }
                    }
                }
                if (minishopItem != null)
                {
                    UITinyShopWindow.Context context = new UITinyShopWindow.Context();
                    context.m_CharacterItemId = minishopItem.GetCharacterItemId();
                    // The tiny shop receives the full original price, not just the lack, together
                    // with the continue action for after the purchase.
                    context.m_RequiredPay = pay;
                    context.m_ContinueAction = continueAction;
                    context.m_SearchObject = minishopSearchObject;
                    WindowsManager.Instance.OpenWindow("UITinyShopWindow", context, false, false);
                }
                else
                {
                    // Without a minishop entry, the default fallback lists each lacking known item
                    // with its missing amount under a localized caption. A supplied
                    // lackFallbackOverride receives the lacking items as a list instead.
                    if (lackFallbackOverride == null)
                    {
                        UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
                        string text = " ";
                        foreach (ItemPrice itemPrice2 in pay2.m_Items)
                        {
                            BaseItem item2 = instance.GetItem(itemPrice2.m_ItemId);
                            if (item2 != null)
                            {
                                string arg = text;
                                text = string.Concat(new object[]
                                {
                                    arg,
                                    "\n",
                                    LocMan.GetStr(item2.m_itemNameKey),
                                    " ",
                                    itemPrice2.m_Amount.ToString(),
                                    " "
                                });
                            }
                        }
                        contextData.m_Message = LocMan.GetStr("tinyshop_window_caption") + text;
                        WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, false, false);
                    }
                    else
                    {
                        lackFallbackOverride(pay2.m_Items.ToList<ItemPrice>());
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts from the inventory lack and then subtracts what the storage holds. Entries with a
        /// positive id drop out once storage covers them, and entries with id 0 or below are kept
        /// unchanged. The ItemPrice objects changed here are the fresh ones built by
        /// GetWithdrawLack, so the caller's pay is not modified. A null storage returns the plain
        /// inventory lack.
        /// </summary>
        public static Pay GetWithdrawLack(Pay pay, MapObjectStorage storage)
        {
            Pay result = Tools.GetWithdrawLack(pay);
            if (storage != null)
            {
                List<ItemPrice> newItems = new List<ItemPrice>();
                foreach (ItemPrice itemPrice in result.m_Items)
                {
                    if (itemPrice.m_ItemId > 0)
                    {
                        itemPrice.m_Amount -= storage.GetItemsAmount(itemPrice.m_ItemId);
                        if (itemPrice.m_Amount > 0)
                        {
                            newItems.Add(itemPrice);
                        }
                    }
                    else
                    {
                        newItems.Add(itemPrice);
                    }
                }
                result.m_Items = newItems;
            }
            return result;
        }

        /// <summary>
        /// Money lack is clamped at 0, so a surplus never turns negative. Items are included only
        /// when their slot exists and holds less than required, with the missing difference as
        /// amount. For example, needing 10 with 4 in the slot gives an entry of 6. Items without a
        /// slot are left out, matching CanWithdraw.
        /// </summary>
        public static Pay GetWithdrawLack(Pay pay)
        {
            return new Pay
            {
                m_GameMoney = Mathf.Max(0, pay.m_GameMoney - PlayerProfileManager.Instance.MoneyGame),
                m_RealMoney = Mathf.Max(0, pay.m_RealMoney - PlayerProfileManager.Instance.MoneyReal),
                m_Items = (pay.m_Items == null) ? new List<ItemPrice>() :
                          (from item in pay.m_Items
                           let slot = InventoryManager.Instance.GetSlot(item.m_ItemId)
                           where slot != null && slot.Amount < item.m_Amount
                           select new ItemPrice(item.m_ItemId, item.m_Amount - slot.Amount)).ToList<ItemPrice>()
            };
        }
        /// <summary>
        /// Does nothing and returns false when CanWithdraw fails, so money and items are never
        /// partly spent. Money amounts are cast to int before spending. Items with non-positive
        /// amounts or no slot are skipped. The statistics call uses false here and true in Deposit.
        /// </summary>
        public static bool Withdraw(Pay pay, GameTransactionContextType contextType, int contextItemId)
        {
            if (CanWithdraw(pay))
            {
                PlayerProfileManager.Instance.SpendMoney((int)pay.m_GameMoney, (int)pay.m_RealMoney);
                if (pay.m_Items != null)
                {
                    foreach (ItemPrice itemPrice in pay.m_Items)
                    {
                        if (itemPrice.m_Amount > 0)
                        {
                            InventorySlot slot = InventoryManager.Instance.GetSlot(itemPrice.m_ItemId);
                            if (slot != null)
                            {
                                slot.RemoveItems((int)itemPrice.m_Amount);
                            }
                        }
                    }
                }
                StatisticsManager.Instance.ReportGameTransaction(false, pay, contextType, contextItemId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always succeeds and performs no capacity check of its own. Reputation for cities that
        /// cannot be found is dropped. Items are added to the inventory only when no target
        /// location is given (0 or less) or the target is the current location. Any other target
        /// queues them as a pending pay for that location.
        /// </summary>
        public static void Deposit(Pay pay, GameTransactionContextType contextType, int contextItemId = 0, bool unlimited = true, int targetLocationId = 0)
        {
            PlayerProfileManager.Instance.AddMoney((int)pay.m_GameMoney, (int)pay.m_RealMoney, 0);
            PlayerProfileManager.Instance.AddExperience(pay.m_Experience);
            if (pay.m_CityReputations != null)
            {
                foreach (CityReputation cityReputation in pay.m_CityReputations)
                {
                    CityScreenLogic city = CityScreenManager.Instance.GetCity(cityReputation.CityItemId);
                    if (city != null)
                    {
                        city.AddReputation(cityReputation.Amount);
                    }
                }
            }
            if (pay.m_Items != null)
            {
                if (targetLocationId <= 0 || targetLocationId == GameManager.LocationItemId)
                {
                    foreach (ItemPrice itemPrice in pay.m_Items)
                    {
                        InventorySlot slot = InventoryManager.Instance.GetSlot(itemPrice.m_ItemId);
                        if (slot != null)
                        {
                            // The second argument is the inverse of unlimited, and Use is called
                            // on the slot after every addition.
                            int num = slot.AddItems(itemPrice.m_Amount, !unlimited);
                            slot.Use();
                        }
                    }
                }
                else
                {
                    Pay pay2 = new Pay();
                    // ToArray gives the pending pay its own array, though the ItemPrice objects
                    // inside are the same instances.
                    pay2.m_Items = pay.m_Items.ToArray<ItemPrice>();
                    LocationPendingPay item = new LocationPendingPay(targetLocationId, true, pay2, unlimited);
                    LocationManager.Instance.PendingPaysController.PendingPays.Add(item);
                }
            }
            StatisticsManager.Instance.ReportGameTransaction(true, pay, contextType, contextItemId);
        }
        /// <summary>
        /// Returns false for an id that does not resolve to a CollectionItem. Otherwise every
        /// collection item and every prerequisite item must be held in at least the listed amount.
        /// </summary>
        public static bool CanCollectCollection(int collectionId)
        {
            ItemManager instance = PrefabData<ItemManager>.Instance;
            CollectionItem collectionItem = instance.GetItem(collectionId) as CollectionItem;
            if (collectionItem == null)
            {
                return false;
            }

            foreach (ItemPrice itemPrice in collectionItem.m_collectionItems)
            {
                InventorySlot slot = InventoryManager.Instance.GetSlot(itemPrice.m_ItemId);
                if (slot.Amount < itemPrice.m_Amount)
                {
                    return false;
                }
            }
            foreach (ItemPrice itemPrice2 in collectionItem.m_prerequisiteItems)
            {
                InventorySlot slot2 = InventoryManager.Instance.GetSlot(itemPrice2.m_ItemId);
                if (slot2.Amount < itemPrice2.m_Amount)
                {
                    return false;
                }
            }
            return true;
        }
        /// Takes the collection's items from the inventory; returns its rewards as drops for the caller to collect.
        public static List<Drop> CollectCollection(int collectionId)
        {
            CollectionItem collectionItem = PrefabData<ItemManager>.Instance.GetItem(collectionId) as CollectionItem;
            // Only the collection items are withdrawn; prerequisite items are checked by
            // CanCollectCollection but not consumed. Withdraw's boolean result is not consulted
            // here.
            Withdraw(new Pay { m_Items = collectionItem.m_collectionItems }, GameTransactionContextType.Unknown, collectionId);
            // Copies the fixed reward items into a new list so that adding the random rewards does
            // not change the collection's own list.
            List<ItemPrice> rewardItems = new List<ItemPrice>(collectionItem.m_rewardItems);
            if (collectionItem.m_completeRewards != null)
            {
                rewardItems.AddRange(collectionItem.m_completeRewards.CreateRandomRewardPay(1f, true));
            }
            Pay reward = new Pay
            {
                m_GameMoney = collectionItem.m_rewardMoneyGame,
                m_RealMoney = collectionItem.m_rewardMoneyReal,
                m_Experience = collectionItem.m_rewardExperience,
                m_Items = rewardItems
            };
            // Rewards come back as drops with dropLimitAmount false rather than being deposited
            // here.
            return CreateDropFromPay(reward, false, GameTransactionContextType.Unknown, collectionId);
        }
        /// <summary>
        /// Returns false without a next upgrade. The administration rule blocks a
        /// non-administration quarter whose level has reached the administration quarter's level,
        /// unless the upgrade ignores that rule. For example, with administration at level 3 and
        /// the quarter at 3, the message asks for level 4. Its button schedules an upgrade of the
        /// administration quarter as a delayed action.
        /// </summary>
        public static bool CheckAdministrationLevelForQuarterUpgrade(BaseQuarterLogic quarter)
        {
            if (quarter.m_itemNextUpgrade != null)
            {
                if (!quarter.m_itemNextUpgrade.m_IgnoreAdministrationLevel &&
                    quarter.m_item.m_itemLevel >= quarter.CityScreenLogic.AdministartionQuarter.m_item.m_itemLevel &&
                    quarter.m_item.m_type != QuarterItem.QuarterType.Administartion)
                {
                    var message = LocMan.GetStrFormat("cannot_upgrade_quarter_need_administration_level", new object[] { quarter.CityScreenLogic.AdministartionQuarter.m_item.m_itemLevel + 1 });
                    UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
                    contextData.m_Message = message;
                    contextData.m_Buttons.Add(new UIInfoWindowExButton.ButtonData
                    {
                        m_ButtonText = LocMan.GetStr("start_upgrade"),
                        m_ButtonAction = new UIInfoWindowExButton.ButtonData.ButtonAction(() =>
                        {
                            DelayedActionController.Instance.SetDelayedAction(() =>
                            {
                                Guide.UpgradeQuarter(quarter.CityScreenLogic.AdministartionQuarter);
                            });
                            return;
                        })
                    });
                    WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, false, false);
                    return false;
                }
            }
            else
            {
                return false;
            }
            // After the administration rule, the next upgrade's unlock conditions are checked, and
            // any resulting error is shown by GameErrorHandler.
            OptionalOut<GameError> gameError = new OptionalOut<GameError>();
            bool flag = quarter.m_itemNextUpgrade.CheckUnlock(gameError);
            if (!flag)
            {
                GameErrorHandler.Handle(gameError.Value, null);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same gates as CheckAdministrationLevelForQuarterUpgrade with a plain message instead of
        /// a window with a button. It adds two more: the quarter must be in the Working state
        /// first, and the upgrade price must pass CheckWithdraw last. That check may open bank or
        /// shop windows, with ContinueAction passed on to the tiny shop.
        /// </summary>
        public static bool CheckQuarterUpgradePossible(BaseQuarterLogic quarter, System.Action ContinueAction = null)
        {
            if (quarter.State != QuarterState.Working)
            {
                return false;
            }
            if (quarter.m_itemNextUpgrade != null)
            {
                if (!quarter.m_itemNextUpgrade.m_IgnoreAdministrationLevel &&
                    quarter.m_item.m_itemLevel >= quarter.CityScreenLogic.AdministartionQuarter.m_item.m_itemLevel &&
                    quarter.m_item.m_type != QuarterItem.QuarterType.Administartion)
                {
                    var message = LocMan.GetStrFormat("cannot_upgrade_quarter_need_administration_level", new object[] { quarter.CityScreenLogic.AdministartionQuarter.m_item.m_itemLevel + 1 });
                    UiUtility.ShowMessage(message);
                    return false;
                }
            }
            else
            {
                return false;
            }
            OptionalOut<GameError> gameError = new OptionalOut<GameError>();
            bool flag = quarter.m_itemNextUpgrade.CheckUnlock(gameError);
            if (!flag)
            {
                GameErrorHandler.Handle(gameError.Value, null);
                return false;
            }
            if (!Tools.CheckWithdraw(quarter.m_itemNextUpgrade.GetPrice(), "shop_purpose_upgrade", quarter.m_item.m_itemNameKey, ContinueAction, null, null))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Map quarters have no state or administration checks here. They need only a next item,
        /// its unlock conditions, and an affordable price.
        /// </summary>
        public static bool CheckMapQuarterUpgradePossible(MapQuarterLogic quarter, System.Action ContinueAction = null)
        {
            if (quarter.NextItemData == null)
            {
                return false;
            }
            OptionalOut<GameError> gameError = new OptionalOut<GameError>();
            bool flag = quarter.NextItemData.CheckUnlock(gameError);
            if (!flag)
            {
                GameErrorHandler.Handle(gameError.Value, null);
                return false;
            }
            if (!Tools.CheckWithdraw(quarter.NextItemData.GetPrice(), "shop_purpose_upgrade", quarter.ItemData.m_itemNameKey, ContinueAction, null, null))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An engine qualifies when it is exploitable and not occupied, its transport type equals
        /// the contract's, and its item id is in the contract's allowed list. An engine with a
        /// wagon limit of 0 or less skips the wagon test. Otherwise at least one of the contract's
        /// wagon ids must be compatible. Returns true at the first match.
        /// </summary>
        public static bool CheckIfFreeTransportExistsForContract(ContractItem contractItem)
        {
            foreach (TransportEngine current in TransportManager.Instance.Engines)
            {
                if (current.Exploitable)
                {
                    if (!current.Occupied)
                    {
                        if ((int)current.ItemData.m_transportType == contractItem.m_transportType)
                        {
                            if (contractItem.m_transportIds.Contains(current.ItemData.m_itemId))
                            {
                                if (current.ItemData.m_WagonCountLimit <= 0 || contractItem.m_wagonIds.Any((int arg) => current.CheckWagonCompatibility(arg)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The epoch is built with Unspecified kind, which ToLocalTime treats as UTC, so the result
        /// is local time. If AddSeconds throws for an out-of-range value, the error is logged and
        /// the epoch itself is converted. A failed conversion returns the unconverted value.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            try
            {
                result = result.AddSeconds(unixTimeStamp);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            try
            {
                result = result.ToLocalTime();
            }
            catch (Exception exception2)
            {
                Debug.LogException(exception2);
            }
            return result;
        }

        /// <summary>
        /// ToUniversalTime treats an Unspecified argument as local time. Fractional seconds are
        /// truncated, and any exception is logged and gives 0.
        /// </summary>
        public static long DateTimeToUnixTimeStamp(DateTime dateTime)
        {
            long result = 0L;
            try
            {
                result = (long)((dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return result;
        }

        /// <summary>
        /// The first id is always taken as the start, even when its level exceeds buildingLevel.
        /// Later items replace it only when their level is strictly higher, or lower in the default
        /// mode, and also at most buildingLevel, so ties keep the earlier one. For example, levels
        /// 2, 5, 3 with building level 4 give 3 in highest mode and 2 in lowest mode. An empty list
        /// returns null.
        /// </summary>
        public static BaseItem SelectContractIdByFromContractsIdList(List<int> contractsIdList, int buildingLevel, bool selectHighestLevelContract = false)
        {
            BaseItem item = null;
            foreach (int id in contractsIdList)
            {
                BaseItem item2 = PrefabData<ItemManager>.Instance.GetItem(id);
                if (item == null)
                {
                    item = item2;
                }
                else
                if (selectHighestLevelContract)
                {
                    if (item2.m_itemLevel > item.m_itemLevel &&
                        item2.m_itemLevel <= buildingLevel)
                    {
                        item = item2;
                    }
                }
                else
                {
                    if (item2.m_itemLevel < item.m_itemLevel &&
                        item2.m_itemLevel <= buildingLevel)
                    {
                        item = item2;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// The screen point's z keeps the depth from the first camera, and the second camera uses
        /// it as the distance from itself when converting back to world space.
        /// </summary>
        public static Vector3 ConvertFromOneCameraToAnother(Camera fromCamera, Camera toCamera, Vector3 worldPosition)
        {
            Vector3 screenPoint = fromCamera.WorldToScreenPoint(worldPosition);
            return toCamera.ScreenToWorldPoint(screenPoint);
        }

        /// <summary>
        /// The prefab is loaded by name from the grid-items folder on every call; the result is not
        /// cached.
        /// </summary>
        public static UIResourceItem CreateResourceItem(GameObject parent, string prefabName = "ResourceItem")
        {
            GameObject resourceItemPrefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/" + prefabName) as GameObject;
            return Tools.CreateResourceItem(parent, resourceItemPrefab);
        }

        public static UIResourceItem CreateResourceItem(GameObject parent, GameObject resourceItemPrefab)
        {
            // Uses the GameObject-parent overload, so the parent's localScale is copied and
            // localPosition is set from world position.
            GameObject gameObject = Instantiate(resourceItemPrefab, parent);
            return gameObject.GetComponent<UIResourceItem>();
        }

        public static UIResourceItem CreateBigResourceItem(GameObject parent)
        {
            return Tools.CreateResourceItem(parent, "BigResourceItem");
        }

        public static UIResourceItem CreateSmallResourceItem(GameObject parent)
        {
            return Tools.CreateResourceItem(parent, "SmallResourceItem");
        }

        public static UIResourceItem CreateTinyResourceItem(GameObject parent)
        {
            return Tools.CreateResourceItem(parent, "TinyResourceItem");
        }

        /// <summary>
        /// Only NotReachable counts as offline and shows the localized service message; every other
        /// reachability value returns true.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UiUtility.ShowServiceMessageLocalized("check_internet_connection");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Drops are added in a fixed order: real money, game money, experience, then items. Only
        /// positive money and experience amounts produce drops. Experience is dropped only in the
        /// default location and is otherwise discarded. Null item entries are skipped. The context
        /// type and item id are attached to money and item drops.
        /// </summary>
        public static List<Drop> CreateDropFromPay(Pay pay, bool dropLimitAmount, GameTransactionContextType widrawType, int itemId)
        {
            List<Drop> list = new List<Drop>();
            if (pay.m_RealMoney > 0)
            {
                list.Add(new RealMoneyDrop(pay.m_RealMoney, widrawType, itemId));
            }
            if (pay.m_GameMoney > 0)
            {
                list.Add(new GameMoneyDrop(pay.m_GameMoney, widrawType, itemId));
            }
            if (pay.m_Experience > 0 && GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
            {
                list.Add(new ExperienceDrop(pay.m_Experience));
            }
            if (pay.m_Items != null)
            {
                foreach (ItemPrice itemPrice in pay.m_Items)
                {
                    if (itemPrice != null)
                    {
                        list.Add(new ItemDrop(itemPrice.m_Amount, itemPrice.m_ItemId, dropLimitAmount, widrawType, itemId));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Always Android, whatever the running platform.
        /// </summary>
        public static FacebookRequestPlatform GetFacebookRequestPlatform()
        {
            return FacebookRequestPlatform.Android;
        }
        /// <summary>
        /// Turns null into an empty string and returns any other value unchanged.
        /// </summary>
        public static string ResolveProductName(string productName)
        {
            if (string.IsNullOrEmpty(productName))
            {
                return string.Empty;
            }
            return productName;
        }

        /// <summary>
        /// Returns 0 outside the default location, for city id 0, or for a null list. Items that
        /// are not ResourceItems add nothing. The city's own reputation resource is multiplied by
        /// the global reputation coefficient as well as its own coefficient. For example, with a
        /// global value of 2, 10 units with a coefficient of 3 give 60 when it matches and 30
        /// otherwise. The sum is then scaled by reputationFactor and rounded.
        /// </summary>
        public static int GetReputationAmount(int cityItemId, IEnumerable<ItemPrice> items, float reputationFactor = 1f)
        {
            if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
            {
                return 0;
            }
            if (cityItemId == 0)
            {
                return 0;
            }
            if (items == null)
            {
                return 0;
            }
            CityReputation cityReputation = CityReputationManager.Instance.GetCityReputation(cityItemId);
            int num = 0;
            foreach (ItemPrice itemPrice in items)
            {
                ResourceItem resourceItem = PrefabData<ItemManager>.Instance.GetItem(itemPrice.m_ItemId) as ResourceItem;
                if (resourceItem == null)
                {
                    continue;
                }
                if (itemPrice.m_ItemId == cityReputation.ResourceId)
                {
                    // The amount is truncated to int before multiplying.
                    num += ((int)itemPrice.m_Amount) * GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ReputationCoeff) * resourceItem.m_ReputationCoeff;
                }
                else
                {
                    num += ((int)itemPrice.m_Amount) * resourceItem.m_ReputationCoeff;
                }
            }
            return Mathf.RoundToInt((float)num * reputationFactor);
        }


        /// <summary>
        /// Mines are searched before map quarters, so an id found among mines is never looked up as
        /// a quarter. A null result means neither manager exists or neither knows the id.
        /// </summary>
        public static MapStorageObjectLogic GetMapStorageObjectLogicById(int id)
        {
            MapStorageObjectLogic mapLogic = null;
            mapLogic = TryGetMineObjectLogicById(id);

            if (mapLogic == null)
            {
                mapLogic = TryGetQuarterObjectLogicById(id);
            }
            return mapLogic;
        }
        private static MapStorageObjectLogic TryGetMineObjectLogicById(int id)
        {
            MineManager manager = MineManager.Instance;
            if (manager == null)
            {
                return null;
            }
            return manager.GetMine(id);

        }
        private static MapStorageObjectLogic TryGetQuarterObjectLogicById(int id)
        {
            MapQuartersManager manager = MapQuartersManager.Instance;
            if (manager == null)
            {
                return null;
            }
            return manager.GetMapQuarter(id);
        }
        /// <summary>
        /// Toggles exploitation and returns whether the state changed. Stopping always succeeds.
        /// Starting needs at least as many free slots of the engine's type as the engine's slot
        /// size. Otherwise an info window explains that no slots are free and false is returned.
        /// </summary>
        public static bool ChangeTransportEngineExploit(TransportEngine engine)
        {
            bool result = false;
            if (engine.Exploitable)
            {
                TransportManager.Instance.ExploitController.FinishExploiting(engine, null);
                result = true;
            }
            else if (engine.SlotSize <= TransportManager.Instance.ExploitController.GetFreeSlotsCount(engine.Type))
            {
                TransportManager.Instance.ExploitController.StartExploiting(engine, null);
                result = true;
            }
            else
            {
                UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
                contextData.m_Message = LocMan.GetStr("reserve_window_no_active_slots");
                WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData, false, false);
            }
            return result;
        }
        /// <summary>
        /// Applies the same money and item test as CanWithdraw, stopping at the first failure. On
        /// failure, a non-null error receives an InsufficientFundsError with a clone of the price
        /// and the lack from GetWithdrawLack.
        /// </summary>
        public static bool CheckPayWithdraw(Pay pay, OptionalOut<GameError> error = null)
        {
            bool result = true;
            if (PlayerProfileManager.Instance.MoneyGame < pay.m_GameMoney)
            {
                result = false;
            }
            else
            {
                if (PlayerProfileManager.Instance.MoneyReal < pay.m_RealMoney)
                {
                    result = false;
                }
                else
                {
                    if (pay.m_Items != null)
                    {
                        foreach (ItemPrice itemPrice in pay.m_Items)
                        {
                            InventorySlot slot = InventoryManager.Instance.GetSlot(itemPrice.m_ItemId);
                            if (slot != null)
                            {
                                if (slot.Amount < itemPrice.m_Amount)
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (!result && error != null)
            {
                error.Value = new InsufficientFundsError(pay.Clone(), Tools.GetWithdrawLack(pay));
            }
            return result;
        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: null item, availability,
        /// unlock, price, then cooldown for limited items. Each callee fills error itself, so the
        /// error reflects only the first failed check.
        /// </summary>
        public static bool CheckPurchaseItem(BaseItem item, OptionalOut<GameError> error = null)
        {
            if (item == null)
            {
                if (error != null)
                {
                    error.Value = new GameError(GameErrorCode.InvalidItem, null);
                }
                return false;
            }
            if (!item.CheckAvailability(error))
            {
                return false;
            }
            if (!item.CheckUnlock(error))
            {
                return false;
            }
            if (!Tools.CheckPayWithdraw(item.GetPrice(), error))
            {
                return false;
            }
            if (LimitedPurchasesManager.Instance.IsPurchasingLimited(item))
            {
                if (LimitedPurchasesManager.Instance.GetCurrentPurchasingCooldownInSeconds(item) > 0f)
                {
                    if (error != null)
                    {
                        error.Value = new ItemIsOnCooldownError(item);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Does nothing and returns false when CheckPurchaseItem fails. The PurchasedMoneyReal
        /// snapshot is taken before the withdrawal so that the statistics report can include how
        /// much it changed during the purchase. Then the price is withdrawn, the purchase reported,
        /// one unit of the item itself deposited, and a limited purchase registered to start its
        /// cooldown.
        /// </summary>
        public static bool PurchaseItem(BaseItem item, GameTransactionContextType statisticsPurchaseContextType, string statisticsPurchaseType, OptionalOut<GameError> error = null)
        {
            bool result;
            if (Tools.CheckPurchaseItem(item, error))
            {
                Pay withdraw = item.GetPrice();
                Pay deposit = new Pay
                {
                    m_Items = new ItemPrice[]
                    {
                        new ItemPrice(item.m_itemId, 1)
                    }
                };
                int purchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(withdraw, statisticsPurchaseContextType, item.m_itemId);
                StatisticsManager.Instance.ReportShopPurchase(item.m_itemId.ToString(), item.StatisticsName, statisticsPurchaseType, 1, withdraw, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyReal));
                Tools.Deposit(deposit, statisticsPurchaseContextType, item.m_itemId, true, 0);
                if (LimitedPurchasesManager.Instance.IsPurchasingLimited(item))
                {
                    LimitedPurchasesManager.Instance.RegisterPurchase(item);
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        public static void SetNoBackupOnCloudFlag(string path)
        {
        }
    }
}
