// Stand-in of the game's server: the wire shapes, named as the client's RaceCentral.Azure.Models read them
// (Json.NET: PascalCase, enums as numbers, TimeSpan "d.hh:mm:ss", DateTime ISO-8601).
using System;
using System.Collections.Generic;

namespace Server
{
    public class AuthRequest { public string UserId, Password, Email, Platform, ApiVersion, ServerUrl; public bool IsMobile; public int LoginVersion; }
    public class MobileAppUser { public string AuthenticationToken, UserId, SignalrId, ServerUrl; }
    public class BadRequest { public string Message; }
    public class Result<T> { public T Data; public object Error; public Result(T data) { Data = data; } }
    public class CQ<T> { public T FirstItem; }
    public class CQ<T, Y> { public T FirstItem; public Y SecondItem; }
    public class CQ<T, Y, Z> { public T FirstItem; public Y SecondItem; public Z ThirdItem; }

    public class CompactPlayer { public string Id, Nickname, FacebookId, CountryCode, AvatarCode; public int LeaguePoints; }
    public class Player : CompactPlayer { public TeamCompactData TeamData; public int? TeamRole; public int Coins, Tickets, Experience; public string Email; }
    public class PublicPlayer : CompactPlayer
    {
        public int Experience, CupsFinishedTotal, Cup1stPlaces, Cup2ndPlaces, Cup3rdPlaces, ToursTotalCount, TourGoldTiers, TourSilverTiers, TourBronzeTiers, TourConsolationTiers;
        public TeamData TeamData;
    }
    public class PlayerStats { public string id; public int coins, tickets, experience, leaguePoints, type; }
    public class MultiplierData { public TimeSpan? RewardMultiplierTimeLeft; public float AdMultiplier = 1, RewardMultiplier = 1, CoinMultiplier = 1, LeagueMultiplier = 1; }
    public class LevelCap { public string Id; public int Level, LevelRewardType, ExperienceNeeded; }
    public class LeagueRankCap { public int LeagueIndex, LeaguePointsNeeded, LeagueRank, LeagueRankLevel; }
    public class LoginPlayerResult
    {
        public Player Player; public List<LevelCap> LevelCaps; public List<LeagueRankCap> LeagueRankCaps; public MultiplierData MultiplierData;
        public object RaceCentralConfig; public TimeSpan TimeSinceLastLogin; public bool IsNicknameChangeAllowed;
    }

    public class MapData
    {
        public string Id, Name, BlockCharacters, RotationCharacters, TypeCharacters, DecorationCharacters; public TimeSpan? LockTime;
        public float TargetTime; public int TrackValue, Laps;
    }
    public class MapPreview { public bool IsCompleted; public MapData MapData; public CompactPlayer Creator; public int Score; }
    public class TourMapPreview : MapPreview { public int? PlayerTier; public int TourMapType, ScoresOnMap; }
    public class VehicleData { public string Id, Code, Skin; public int GripUpgrades, TopSpeedUpgrades, TurnSpeedUpgrades; }
    public class BaseHighscore
    {
        public string Id, MapId; public CompactPlayer Player; public VehicleData VehicleData; public float BestLap, Total;
        public string CupId, CupPoolId, EventId, EventPoolId;
    }
    public class ResponseScoreFilter { public int SortBy, Limit; public int? Offset; public string[] FriendIds; public object FilterBy; }
    public class ScoreboardItem { public int Position; public BaseHighscore Highscore; }
    public class ScoreResult { public ScoreboardItem PlayerScore; public List<ScoreboardItem> Scores; }
    public class PostScoreResult : ScoreResult { public bool BestLapImproved, TotalImproved; }
    public class TourScoreResult : ScoreResult { public int? RewardTier; }
    public class CupScoreResult : ScoreResult { public List<CupStandingItem> ScoreboardItems; }
    public class NewPostCupScoreResult : PostScoreResult { public List<CupStandingItem> ScoreboardItems; public Player Player; }
    public class NewPostTourScoreResult { public string HighScoreId; public int? RewardTier; public Player Player; }
    public class PostEventScoreResult { public string HighscoreId; public int PlayerPosition; public List<ScoreboardItem> MiniScoreboard; }
    public class GhostCarData { public string Id, Version, Data; public BaseHighscore Highscore; public int ScoreType, GhostType; }
    public class TourCompetitor { public GhostCarData GhostCar; public int CoinPrize; }
    public class PublishData { public MapData MapData; public BaseHighscore Highscore; public GhostCarData GhostCarData; public int Slot; }
    public class BaseMyTrack { public MapData MapData; public int Slot; }
    public class MyTrack : BaseMyTrack
    {
        public int CurrentLeagueRank, TargetTimeLeaguePoints, CoinsPerHour, CurrentCoins, MaxCoins; public DateTime RefreshTime, LastClaimed; public RewardData RewardData;
    }
    public class MyTrackStatistics : MyTrack { public int TotalPlayers, Wins, Loses, TotalVotes, MaxVotes; public bool WasInEvent, WasInCup; }
    public class CardData { public int Type, Amount; }
    public class RewardData { public string RewardId; public List<CardData> Cards = new List<CardData>(); public int Coins, LeaguePoints, Experience, Tickets; }
    public class PriceContainer { public int[] CoinPrizes, LeaguePointPrizes, ExperiencePrizes; }
    public class CupPreview
    {
        public string CupId, CupPoolId, Name; public bool Participated, Expired; public int? CarClass; public int SpecialPrize, EntryFee, SpecialEntryFee;
        public List<PriceContainer> PrizeContainers; public List<MapPreview> MapPreviews; public TimeSpan TimeLeft;
    }
    public class CupStandingItem { public Player Player; public int Score; }
    public class CupResultData { public string Name; public int Position; public float Score; public RewardData RewardData; }
    public class EventPreview
    {
        public string EventId, EventPoolId, Name; public MapPreview MapPreview; public int SessionLengthSeconds; public bool Participated;
        public VehicleData VehicleData; public TimeSpan TimeLeft;
    }
    public class EventStatistics { public int Participants; public List<BaseHighscore> TopScores; }
    public class EventResultData { public string Name; public int Position; public float Time; public RewardData RewardData; }
    public class ServerMessageData { public string Title, Text, OptionalData; }
    public class Mailbox
    {
        public List<ServerMessageData> ServerMessages = new List<ServerMessageData>(); public List<CupResultData> CupResults = new List<CupResultData>();
        public List<EventResultData> EventResults = new List<EventResultData>(); public List<RewardData> MyTracksRewards = new List<RewardData>();
    }
    public class LeagueScore { public int Position; public CompactPlayer Player; }
    public class LeagueStatistics { public LeagueScore PlayerScore; public List<LeagueScore> LeagueScores; }
    public class TeamCompactData { public string Id, Name, AvatarCode, CountryCode; public int Score; public List<string> TeamParticipantIds; }
    public class TeamMember { public CompactPlayer Player; public int TeamRole; }
    public class TeamData : TeamCompactData { public string Description; public List<TeamMember> TeamMembers; public int MaxMembers, Visibility; }
    public class TeamRankingsData { public List<TeamCompactData> TeamDatas; public int? CurrentTeamPosition; public TeamCompactData CurrentTeamData; }
    public class PlayerGameData
    {
        public object DeviceInfo; public string DataString, SerializationVersion, TicketId; public TimeSpan TimeLeft;
        public string AppleId, FacebookId, GoogleId, UserId, UserPassword;
    }
}
