/// <summary>
/// Maps tutorial ids to configured Tutorial objects. CreateTutorial switches on the id and calls
/// one factory per tutorial; each factory pairs a fixed id with a phase source and sets the
/// Skipable, CloseAllWindows and CloseCityScreen flags. The constants hold tutorial ids, ids of
/// related quest items, and small statistics ids that some phase sources receive. Any id without a
/// case, such as CHRISTMAS_TUTORIAL_ID, yields null, so callers must check the result.
/// </summary>
public static class TutorialBuilder
{
    /// <summary>
    /// FACTORY_TUTORIAL_ID has this same value, so either id builds the start tutorial.
    /// </summary>
    public const int FIRST_TUTORIAL_ID = 408;
    /// <summary>
    /// Some quest item ids equal a tutorial id, as 408 and 543 do, while others differ; compare
    /// each one only with the kind of id its name gives.
    /// </summary>
    public const int FIRST_TUTORIAL_QUEST_ITEM_ID = 408;
    public const int MINE_EMPLOYE_TUTORIAL_ID = 543;
    public const int MINE_EMPLOYE_TUTORIAL_QUEST_ITEM_ID = 543;
    public const int AIR_TUTORIAL_ID = 585;
    public const int AIR_TUTORIAL_QUEST_ITEM_ID = 585;
    public const int FACTORY_TUTORIAL_ID = 408;
    public const int CHRISTMAS_TUTORIAL_ID = 2716;
    public const int NEW_RESIDENT_QUARTER_TUTORIAL_ID = 10001;
    public const string NEW_RESIDENT_QUARTER_TUTORIAL_WINDOW_NAME = "UIResidentialWindow";
    public const int AIR_EVENT_TUTORIAL_ID = 10002;
    public const int AIR_EVENT_QUEST_ITEM_ID = 3207;
    public const int NEW_DEPO_TUTORIAL_ID = 10003;
    public const string NEW_DEPO_TUTORIAL_WINDOW_NAME = "UIDepoWindow";
    public const int CRAFT_TUTORIAL_ID = 10004;
    public const int CRAFT_TUTORIAL_QUEST_ITEM_ID = 3680;
    public const int RESEARCH_TUTORIAL_ID = 10005;
    public const int RESEARCH_TUTORIAL_QUEST_ITEM_ID = 491;
    public const int OLD_RESEARCH_TUTORIAL_ID = 3672;
    public const int OLD_CRAFT_TUTORIAL_ID = 3685;
    public const int OLD_DISMANTLE_TUTORIAL_ID = 3686;
    public const int SNOW_EVENT_TUTORIAL_ID = 10006;
    public const int SNOW_EVENT_TUTORIAL_QUEST_ITEM_ID = 2716;
    public const int COFFEE_EVENT_TUTORIAL_ID = 10007;
    public const int COFFEE_EVENT_TUTORIAL_QUEST_ITEM_ID = 4038;
    public const int DURABILITY_TUTORIAL_ID = 10008;
    public const int DURABILITY_TUTORIAL_QUEST_ITEM_ID = 756;
    public const int OLD_DURABILITY_TUTORIAL_ID = 4013;
    public const int OLD_QUARTER_WINDOW_TUTORIAL_ID = 4014;
    public const int UPDATE_22_MAX_UPGRADE_TUTORIAL_ID = 4093;
    public const int UPDATE_22_AUTOHEAL_TUTORIAL_ID = 4094;
    public const int UPDATE_22_CHEST_TUTORIAL_ID = 4095;

    /// <summary>
    /// These small numbers are passed to the phase sources that take one; tutorials built without
    /// one pass none.
    /// </summary>
    public const int STAT_FIRST_TUTORIAL_ID = 1;
    public const int STAT_CRAFT_TUTORIAL_ID = 2;
    public const int STAT_RESEARCH_TUTORIAL_ID = 3;
    public const int STAT_MINE_EMPLOYE_TUTORIAL_ID = 4;
    public const int STAT_AIR_TUTORIAL_ID = 5;
    public const int STAT_SNOW_EVENT_TUTORIAL_ID = 6;
    public const int STAT_COFFEE_EVENT_TUTORIAL_ID = 7;

    public static Tutorial CreateTutorial(int tutorialId)
    {
        // The first three cases use literal values equal to FIRST_TUTORIAL_ID,
        // MINE_EMPLOYE_TUTORIAL_ID and AIR_TUTORIAL_ID, while the rest use the constants. Changing
        // one of those three constants alone would therefore not change which id builds that
        // tutorial.
        switch (tutorialId)
        {
            case 408: return CreateStartTutorial();
            case 543: return CreateMineEmployeeTutorial();
            case 585: return CreateAirTutorial();
            case NEW_RESIDENT_QUARTER_TUTORIAL_ID: return CreateNewResidentQuarterTutorial();
            case NEW_DEPO_TUTORIAL_ID: return CreateNewDepoTutorial();
            case AIR_EVENT_TUTORIAL_ID: return CreateAirEventTutorial();
            case CRAFT_TUTORIAL_ID: return CreateCraftTutorial();
            case RESEARCH_TUTORIAL_ID: return CreateResearchTutorial();
            case OLD_CRAFT_TUTORIAL_ID: return CreateOldCraftTutorial();
            case OLD_DISMANTLE_TUTORIAL_ID: return CreateOldDismantleTutorial();
            case OLD_RESEARCH_TUTORIAL_ID: return CreateOldResearchTutorial();
            case SNOW_EVENT_TUTORIAL_ID: return CreateSnowEventTutorial();
            case COFFEE_EVENT_TUTORIAL_ID: return CreateCoffeeEventTutorial();
            case OLD_DURABILITY_TUTORIAL_ID: return CreateOldDurabilityTutorial();
            case OLD_QUARTER_WINDOW_TUTORIAL_ID: return CreateOldQuarterWindowTutorial();
            case DURABILITY_TUTORIAL_ID: return CreateDurabilityTutorial();
            case UPDATE_22_MAX_UPGRADE_TUTORIAL_ID: return CreateUpdate22MaxUpgradeTutorial();
            case UPDATE_22_CHEST_TUTORIAL_ID: return CreateUpdate22ChestTutorial();
            case UPDATE_22_AUTOHEAL_TUTORIAL_ID: return CreateUpdate22AutohealTutorial();
        }

        // Reached for every id without a case, for example CHRISTMAS_TUTORIAL_ID (2716) or any
        // STAT_ id. Start is never called here, so the caller decides when each tutorial begins.
        return null;
    }

    /// <summary>
    /// The first tutorial cannot be skipped, and it clears windows and the city screen before it
    /// starts.
    /// </summary>
    public static Tutorial CreateStartTutorial()
    {
        return new Tutorial(FIRST_TUTORIAL_ID, new FirstTutorialPhases(STAT_FIRST_TUTORIAL_ID))
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// Skippable; the flags are written out even where they match the Tutorial defaults.
    /// </summary>
    public static Tutorial CreateMineEmployeeTutorial()
    {
        return new Tutorial(MINE_EMPLOYE_TUTORIAL_ID, new MineEmployeeTutorialPhases(STAT_MINE_EMPLOYE_TUTORIAL_ID))
        {
            Skipable = true,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateAirTutorial()
    {
        return new Tutorial(AIR_TUTORIAL_ID, new AirTutorialPhases(STAT_AIR_TUTORIAL_ID))
        {
            Skipable = true,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// Leaves open windows and the city screen in place, and can be skipped.
    /// </summary>
    public static Tutorial CreateNewResidentQuarterTutorial()
    {
        return new Tutorial(NEW_RESIDENT_QUARTER_TUTORIAL_ID,
            new NewResidentQuarterTutorialPhases())
            {
                Skipable = true,
                CloseAllWindows = false,
                CloseCityScreen = false
            };
    }

    /// <summary>
    /// Like the resident quarter tutorial, this one keeps windows and the city screen open and can
    /// be skipped.
    /// </summary>
    public static Tutorial CreateNewDepoTutorial()
    {
        return new Tutorial(NEW_DEPO_TUTORIAL_ID,
            new NewDepoTutorialPhases())
            {
                Skipable = true,
                CloseAllWindows = false,
                CloseCityScreen = false
            };
    }

    /// <summary>
    /// Its phase source gets no statistics id, unlike the first, mine, air, craft, research, snow
    /// and coffee tutorials.
    /// </summary>
    public static Tutorial CreateAirEventTutorial()
    {
        return new Tutorial(AIR_EVENT_TUTORIAL_ID, new AirEventTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// The craft and research tutorials are skippable; their old variants below are not.
    /// </summary>
    public static Tutorial CreateCraftTutorial()
    {
        return new Tutorial(CRAFT_TUTORIAL_ID, new CraftTutorialPhases(STAT_CRAFT_TUTORIAL_ID))
        {
            Skipable = true,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateResearchTutorial()
    {
        return new Tutorial(RESEARCH_TUTORIAL_ID, new ResearchTutorialPhases(STAT_RESEARCH_TUTORIAL_ID))
        {
            Skipable = true,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// The old dismantle, craft, research, durability and quarter window tutorials share one setup:
    /// not skippable, with windows and the city screen closed.
    /// </summary>
    public static Tutorial CreateOldDismantleTutorial()
    {
        return new Tutorial(OLD_DISMANTLE_TUTORIAL_ID, new OldDismantleTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateOldCraftTutorial()
    {
        return new Tutorial(OLD_CRAFT_TUTORIAL_ID, new OldCraftTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateOldResearchTutorial()
    {
        return new Tutorial(OLD_RESEARCH_TUTORIAL_ID, new OldResearchTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateOldDurabilityTutorial()
    {
        return new Tutorial(OLD_DURABILITY_TUTORIAL_ID, new OldDurabilityTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateOldQuarterWindowTutorial()
    {
        return new Tutorial(OLD_QUARTER_WINDOW_TUTORIAL_ID, new OldQuarterWindowTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// The snow and coffee event tutorials take their statistics ids but, unlike the air tutorial,
    /// cannot be skipped.
    /// </summary>
    public static Tutorial CreateSnowEventTutorial()
    {
        return new Tutorial(SNOW_EVENT_TUTORIAL_ID, new SnowEventTutorialPhases(STAT_SNOW_EVENT_TUTORIAL_ID))
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateCoffeeEventTutorial()
    {
        return new Tutorial(COFFEE_EVENT_TUTORIAL_ID, new CoffeeEventTutorialPhases(STAT_COFFEE_EVENT_TUTORIAL_ID))
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// Uses DURABILITY_TUTORIAL_ID; OLD_DURABILITY_TUTORIAL_ID builds a separate tutorial with its
    /// own phases.
    /// </summary>
    public static Tutorial CreateDurabilityTutorial()
    {
        return new Tutorial(DURABILITY_TUTORIAL_ID, new DurabilityTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// tutorial for upgrade mine to max level
    /// </summary>
    public static Tutorial CreateUpdate22MaxUpgradeTutorial()
    {
        // The three Update22 tutorials share the non-skippable setup that closes windows and the
        // city screen.
        return new Tutorial(UPDATE_22_MAX_UPGRADE_TUTORIAL_ID, new Update22MaxUpgradeTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    public static Tutorial CreateUpdate22ChestTutorial()
    {
        return new Tutorial(UPDATE_22_CHEST_TUTORIAL_ID, new Update22ChestTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }

    /// <summary>
    /// автолечение транспорта
    /// </summary>
    public static Tutorial CreateUpdate22AutohealTutorial()
    {
        return new Tutorial(UPDATE_22_AUTOHEAL_TUTORIAL_ID, new Update22AutohealTutorialPhases())
        {
            Skipable = false,
            CloseAllWindows = true,
            CloseCityScreen = true
        };
    }
}
