/*
 * Maps a fixed set of report classes to integer type ids and back, and creates new instances from
 * either key. The static constructor registers each class once and puts one shared info object
 * into a type-keyed dictionary and an id-keyed dictionary, so both lookups agree on id, type and
 * factory. A caller can turn an object's type into an id with GetTypeId, then later build a fresh
 * default instance from that id with CreateInstance or get the type back with GetType. Unknown
 * keys yield null or InvalidTypeId rather than an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fast activator based on statically registered types, responsible to create instances by type id
/// </summary>
public static class StaticActivator
{
   /// <summary>
   /// GetTypeId returns this for unregistered types; registered ids start at 1, so -1 never
   /// collides with one.
   /// </summary>
   public const int InvalidTypeId = -1;

    /// <summary>
    /// An initial capacity of 64 holds all 36 registrations without the dictionary having to grow.
    /// </summary>
    private static Dictionary<Type, StaticActivator.ActivatorInfo> InfoLookupByType = new Dictionary<Type, StaticActivator.ActivatorInfo>(64);
    private static Dictionary<int, StaticActivator.ActivatorInfo> InfoLookupByTypeId = new Dictionary<int, StaticActivator.ActivatorInfo>(64);

    static StaticActivator()
    {
        // Each id is the key that resolves back to its class, so a class must keep its number.
        // Each id and each class may appear only once, because a duplicate makes Dictionary.Add
        // throw and the static constructor fail.
        RegisterClass<AirContractRefreshReport>(1);
        RegisterClass<ApplyOfferStatisticsReport>(2);
        RegisterClass<BridgeBuildReport>(3);
        RegisterClass<ContractAccelerateStatisticsReport>(4);
        RegisterClass<ContractFinishStatisticsReport>(5);
        RegisterClass<ContractStartStatisticsReport>(6);
        RegisterClass<CraftReport>(7);
        RegisterClass<DismantleReport>(8);
        RegisterClass<DropRandomPartReport>(9);
        RegisterClass<EngineRentReport>(10);
        RegisterClass<EngineUpgradeReport>(11);
        RegisterClass<GameLoadingTimeReport>(12);
        RegisterClass<GameSessionReport>(13);
        RegisterClass<GameTransactionReport>(14);
        RegisterClass<InAppPurchaseContextStatisticsReport>(15);
        RegisterClass<InAppPurchaseStatisticsReport>(16);
        RegisterClass<InstallModificationReport>(17);
        RegisterClass<InstantFinishResearchReport>(18);
        RegisterClass<LevelStatisticsReport>(19);
        RegisterClass<LocationCompleteStatisticsReport>(20);
        RegisterClass<MapEventReport>(21);
        RegisterClass<MapZoneOpenReport>(22);
        RegisterClass<MineAdministratorPurchaseReport>(23);
        RegisterClass<MineBuildUpgradeReport>(24);
        RegisterClass<QuarterBuildUpgradeReport>(25);
        RegisterClass<QuestFinishStatisticsReport>(26);
        RegisterClass<QuestStartStatisticsReport>(27);
        RegisterClass<QuestTaskAccelerateStatisticsReport>(28);
        RegisterClass<RepairReport>(29);
        RegisterClass<ReputationPurchaseReport>(30);
        RegisterClass<RouteBuildReport>(31);
        RegisterClass<RouteUpgradeReport>(32);
        RegisterClass<ShopPurchaseStatisticsReport>(33);
        RegisterClass<StartResearchReport>(34);
        RegisterClass<TutorialStatisticsReport>(35);
        RegisterClass<VideoOfferReport>(36);
    }

    /// <summary>
    /// Returns a new default-constructed instance, or null without logging when the type was never
    /// registered; a null type makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static object CreateInstance(Type type)
    {
        ActivatorInfo info;
        if (StaticActivator.InfoLookupByType.TryGetValue(type, out info))
            return info.constructor();
        return null;
    }

    /// <summary>
    /// Unlike the Type overload, this logs an unknown id as an error before returning null.
    /// </summary>
    public static object CreateInstance(int typeId)
    {
        ActivatorInfo info;
        if (StaticActivator.InfoLookupByTypeId.TryGetValue(typeId, out info))
            return info.constructor();

        Debug.LogErrorFormat("StaticActivator::CreateInstance: Unable create instance. Info not found for type_id={0}", typeId);
        return null;
    }

    /// <summary>
    /// The lookup matches the exact type, so a subclass of a registered class gets InvalidTypeId.
    /// </summary>
    public static int GetTypeId(Type type)
    {
        ActivatorInfo info;
        if (StaticActivator.InfoLookupByType.TryGetValue(type, out info))
            return info.typeId;

        Debug.LogErrorFormat("StaticActivator::CreateInstance: Unable create instance. Info not found for type={0}", type);
        return StaticActivator.InvalidTypeId;
    }

    /// <summary>
    /// Inverse of GetTypeId; returns null, without logging, for any id that was not registered.
    /// </summary>
    public static Type GetType(int typeId)
    {
        ActivatorInfo info;
        if (StaticActivator.InfoLookupByTypeId.TryGetValue(typeId, out info))
            return info.type;
        return null;
    }

    // Private

    private static void RegisterClass<T>(int typeId) where T : class, new()
    {
        // The class and new() constraints let ConcreteActivatorInfo call new T() for the
        // registered class.
        var info = new ConcreteActivatorInfo<T>(typeId);
        StaticActivator.InfoLookupByType.Add(typeof(T), info);
        StaticActivator.InfoLookupByTypeId.Add(typeId, info);
    }

    /// <summary>
    /// Holds the id, type and factory delegate for one registered class; the fields are readonly,
    /// so an entry cannot change after registration.
    /// </summary>
    private abstract class ActivatorInfo
    {
        public readonly int typeId;
        public readonly Type type;
        public readonly Func<object> constructor;

        public ActivatorInfo(int typeId, Type type, Func<object> constructor)
        {
            this.typeId = typeId;
            this.type = type;
            this.constructor = constructor;
        }
    }

    /// <summary>
    /// Each closed generic type binds its own factory, so creating an instance by id is a
    /// dictionary lookup plus one delegate call.
    /// </summary>
    private class ConcreteActivatorInfo<T> : ActivatorInfo where T : class, new()
    {
        public ConcreteActivatorInfo(int typeId)
            : base(typeId, typeof(T), () => ConstructInstance())
        {
        }

        private static object ConstructInstance()
        {
            return new T();
        }
    }
}

public class StaticActivatorException : Exception
{
    public StaticActivatorException(string message)
        : base(message)
    {
    }
}
