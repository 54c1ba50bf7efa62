/*
 * Assigns each view a fixed integer identifier. The numbers are set explicitly and leave gaps,
 * grouping views into ranges such as 21 to 24 and 41 to 42.
 */
namespace MELNERIO
{
    public enum ViewNo
    {
        /// <summary>
        /// Because kNone is 0, it is the value of an unassigned ViewNo field and of
        /// default(ViewNo).
        /// </summary>
        kNone = 0,
        kContentsMainView = 1,
        kHeroManageView = 2,
        kArenaView = 3,
        kMailBox = 4,
        kQuestView = 5,
        kFriendView = 6,
        kInventoryView = 7,
        kRandomShopView = 8,
        kGuildBattleView = 9,
        kHeroInfoView = 10,
        kDailyDungeon = 11,
        kInfiniteDungeonView = 12,
        kHonorDungeonView = 13,
        kEquipDungeonView = 14,
        kSpecialHeroManageView = 15,
        kReinforce = 21,
        kFusion = 22,
        kRebirth = 23,
        kTranscendence = 24,
        kAdventureView = 41,
        kAdventureMapView = 42,
        kChallengeView = 51,
        kShopView = 61,
        kVipView = 62,
        kBattleReadyView = 71,
        kRankingInfoView = 81,
        kCharacterBookView = 101,
        kEquipBookView = 102,
        kMyExpeditionView = 104,
        kGuildView = 106,
        kLibraryView = 111,
        kHeadQuarterView = 112,
        kCubicRoomView = 113,
        kCubicUseView = 115,
        kPieceOfHeroView = 116,
        kEquipCreateView = 117,
        kFriendExpeditionView = 118,
        kFriendHeroesView = 119,
        kCharacterBookInfo = 121,
        kMyHomeView = 131,
        kGarrisonView = 200,
        kGarrisonBuildingView = 201,
        /// <summary>
        /// A new member needs an unused number: C# accepts duplicate enum values without error, and
        /// the two names would then compare equal.
        /// </summary>
        kImageHelpView = 999,
    }
}
