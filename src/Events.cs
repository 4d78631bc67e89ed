/*
 * Gathers game-wide C# events, most with a raise method that checks for subscribers first, since
 * invoking an event with none throws a NullReferenceException. The args classes carry the hero
 * whose value or state changed, or the player stat, together with the old and new values, so
 * handlers can compare before and after.
 */
using System;

/// <summary>
/// The game's own events, held by GameEngine.events: the publishers call Publish_/Send_, the
/// listeners add handlers to the matching events.
/// </summary>
public class Events
{
    /// <summary>
    /// Which hero value a HeroStatChangedArgs reports; every stat travels as a long.
    /// </summary>
    public enum HeroStat
    {
        Experience,
        Level,
        Information,
    }

    /// <summary>
    /// Which player value a PlayerStatChangedArgs reports.
    /// </summary>
    public enum PlayerStat
    {
        Currency,
        VIP,
    }

    /// <summary>
    /// Built by the publisher and passed as the same instance to every OnHeroStatChanged handler.
    /// </summary>
    public class HeroStatChangedArgs
    {
        public int HeroID;
        public HeroStat Stat;
        public long OldValue;
        public long NewValue;

        public HeroStatChangedArgs(int heroID, HeroStat stat, long oldValue, long newValue)
        {
            HeroID = heroID;
            Stat = stat;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public class HeroStateChangedArgs
    {
        public int HeroID;
        public UnitState OldState;
        public UnitState NewState;

        public HeroStateChangedArgs(int heroID, UnitState oldState, UnitState newState)
        {
            HeroID = heroID;
            OldState = oldState;
            NewState = newState;
        }
    }

    public class PlayerStatChangedArgs
    {
        public PlayerStat Stat;
        public long OldValue;
        public long NewValue;

        public PlayerStatChangedArgs(PlayerStat stat, long oldValue, long newValue)
        {
            Stat = stat;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Carries no data; its arrival alone signals the change.
    /// </summary>
    public class PlayerVIPStatusChanged
    {
    }

    /// <summary>
    /// Declared as events, so outside code can only add and remove handlers; raising goes through
    /// the methods below.
    /// </summary>
    public event Action<CityManager.ResourceTypes> onCityHUDResourceClicked;
    public event Action<CityManager.ResourceTypes, int> onUseAddResourceItem;
    public event Action<ShopStaticInfo, double, double> onItemClicked;
    public event Action<int> onPowerIncreased;
    public event Action OnBoostButton;
    public event Action<HeroStatChangedArgs> OnHeroStatChanged;
    public event Action<HeroStateChangedArgs> OnHeroStateChanged;
    public event Action<PlayerStatChangedArgs> onPlayerStatChanged;
    public event Action<PlayerVIPStatusChanged> onPlayerVipStatusChanged;
    public event Action<string> OnCityRenamed;

    public void Publish_onCityHUDResourceClicked(CityManager.ResourceTypes type)
    {
        // Handlers run synchronously in subscription order before this returns, and an exception
        // in one stops the rest.
        if (onCityHUDResourceClicked != null)
            onCityHUDResourceClicked(type);
    }

    public void Publish_onUseAddResourceItem(CityManager.ResourceTypes type, int count)
    {
        if (onUseAddResourceItem != null)
            onUseAddResourceItem(type, count);
    }

    public void Publish_onItemClicked(ShopStaticInfo shopInfo, double amount, double needed)
    {
        if (onItemClicked != null)
            onItemClicked(shopInfo, amount, needed);
    }

    public void Publish_onPowerIncreased(int power)
    {
        if (onPowerIncreased != null)
            onPowerIncreased(power);
    }

    public void Publish_OnBoostButton()
    {
        if (OnBoostButton != null)
            OnBoostButton();
    }

    /// <summary>
    /// Send_ methods raise their event exactly as the Publish_ ones do.
    /// </summary>
    public void Send_OnHeroStatChanged(HeroStatChangedArgs args)
    {
        if (OnHeroStatChanged != null)
            OnHeroStatChanged(args);
    }

    public void Send_OnHeroStateChanged(HeroStateChangedArgs args)
    {
        if (OnHeroStateChanged != null)
            OnHeroStateChanged(args);
    }
}
