using System.Collections.Generic;

/// Hands the reports to the devtodev SDK (its stub off-device); the server's flag "sdk_d2d" switches it.
public class Dev2DevStatisticsService : IStatisticsService
{
	private readonly IDev2DevProxy m_Proxy = new Dev2DevProxyStub();
	private bool m_Enabled = true;

	public bool Enabled
	{
		get { return m_Enabled; }
		set
		{
			m_Enabled = value;
			m_Proxy.SetEnabled(value);
		}
	}

	public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		if (m_Enabled)
		{
			foreach (var report in reports)
				Report(report, report.Data);
		}
		if (callback != null)
			callback(m_Enabled);
	}

	private void Report(StatisticsReport report, Dictionary<string, object> d)
	{
		int silver = d.GetInt("price_silver"), gold = d.GetInt("price_gold"), purchased = d.GetInt("purchased_gold"), id = d.GetInt("item_id");
		var purchase = report as InAppPurchaseStatisticsReport;
		if (purchase != null)
		{
			m_Proxy.InAppPurchase(d.GetString("product_id"), d.GetString("transaction_id"), purchase.ProductPrice, purchase.CurrencyCode);
			return;
		}
		var tutorial = report as TutorialStatisticsReport;
		if (tutorial != null)
		{
			if (tutorial.TutorialCompleted)
				m_Proxy.TutorialCompleted(d.GetInt("step"));
			return;
		}

		switch (report.Type)
		{
			case MetricType.ShopPurchase: m_Proxy.InGamePurchase(d.GetString("product_id"), d.GetString("purchase_type"), d.GetInt("quantity"), gold, "gold"); break;
			case MetricType.LevelUp: m_Proxy.LevelUp(d.GetInt("level")); break;
			case MetricType.QuestStart: m_Proxy.QuestStart(id); break;
			case MetricType.QuestFinish: m_Proxy.QuestFinish(id); break;
			case MetricType.QuestTaskAccelerate: m_Proxy.QuestTaskAccelerate(silver, gold, purchased, id, d.GetInt("task_item_id")); break;
			case MetricType.ContractStart: m_Proxy.ContractStart(silver, gold, purchased, id); break;
			case MetricType.ContractFinish: m_Proxy.ContractFinish(id); break;
			case MetricType.ContractAccelerate: m_Proxy.ContractAccelerate(silver, gold, purchased, id); break;
			case MetricType.BridgeBuildStart: m_Proxy.BridgeBuildStart(silver, gold, purchased, id); break;
			case MetricType.BridgeBuildAccelerate: m_Proxy.BridgeBuildAccelerate(silver, gold, purchased, id); break;
			case MetricType.MineBuildUpgradeStart: m_Proxy.MineBuildUpgradeStart(silver, gold, purchased, id, d.GetInt("mine_group_id")); break;
			case MetricType.MineBuildUpgradeAccelerate: m_Proxy.MineBuildUpgradeAccelerate(silver, gold, purchased, id, d.GetInt("mine_group_id")); break;
			case MetricType.QuarterBuildUpgradeStart: m_Proxy.QuarterBuildUpgradeStart(silver, gold, purchased, d.GetInt("city_item_id"), id); break;
			case MetricType.QuarterBuildUpgradeAccelerate: m_Proxy.QuarterBuildUpgradeAccelerate(silver, gold, purchased, d.GetInt("city_item_id"), id); break;
			case MetricType.DropRandomPart: m_Proxy.DropRandomPart(id, d.GetInt("quantity")); break;
			case MetricType.AirContractRefresh: m_Proxy.AirContractRefresh(silver, gold, purchased); break;
			case MetricType.MineAdministratorPurchase: m_Proxy.MineAdministratorPurchase(silver, gold, purchased, id, d.GetInt("mine_group_id")); break;
			case MetricType.MapZoneOpen: m_Proxy.MapZoneOpen(silver, gold, purchased, id); break;
			case MetricType.MapEventStart: m_Proxy.MapEventStart(silver, gold, purchased, id); break;
			case MetricType.MapEventFail: m_Proxy.MapEventFail(silver, gold, purchased, id); break;
			case MetricType.RouteBuild: m_Proxy.RouteBuild(silver, gold, purchased, id); break;
			case MetricType.RouteBuildAccelerate: m_Proxy.RouteBuildAccelerate(silver, gold, purchased, id); break;
			case MetricType.EngineRent: m_Proxy.EngineRent(silver, gold, purchased, id); break;
			case MetricType.RepairStart: m_Proxy.RepairStart(silver, gold, purchased, id); break;
			case MetricType.RepaitAccelerate: m_Proxy.RepaitAccelerate(silver, gold, purchased, id); break;
			case MetricType.ReputationPurchase: m_Proxy.ReputationPurchase(silver, gold, purchased, id); break;
			case MetricType.RouteUpgradeStart: m_Proxy.RouteUpgrade(silver, gold, purchased, id, d.GetInt("level")); break;
			case MetricType.RouteUpgradeAccelerate: m_Proxy.RouteUpgradeAccelerate(silver, gold, purchased, id, d.GetInt("level")); break;
			case MetricType.EngineUpgradeStart: m_Proxy.EngineUpgrade(silver, gold, purchased, id); break;
			case MetricType.EngineUpgradeAccelerate: m_Proxy.EngineUpgradeAccelerate(silver, gold, purchased, id); break;
			case MetricType.LocationComplete: m_Proxy.LocationComplete(id, d.GetInt("victory")); break;
		}
	}
}
