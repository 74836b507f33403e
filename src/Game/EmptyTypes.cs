/*
 * Defines the concrete player action kinds. Each kind passes its PlayerActionTypes value to the
 * base constructor. Equal first rejects any action of a different kind and then compares the
 * kind's identifying field. GetHash combines the action type with that same field through
 * MathExtension.Int32Combine. Kinds with no identifying field, BuySlot and RateMe, treat every
 * action of their kind as equal and hash to the bare type value. GetImprint returns an empty array
 * for every kind except DestroyBot. Count is a plain get/set auto-property on each kind.
 */
namespace Game
{
    /// <summary>
    /// A coins purchase is identified by Id. Count takes part in Equal but not in GetHash, so two
    /// buys of the same Id with different counts share a hash but are not equal.
    /// </summary>
    public class PlayerActionBuyCoins : PlayerAction
    {
        public int Id;
        public PlayerActionBuyCoins() : base(PlayerActionTypes.BuyCoins)
        {
            
        }
        public override bool Equal(PlayerAction playerAction)
        {
            // The type comparison runs before the cast, so an action of another kind is rejected
            // before any of its fields are read. The same guard opens every Equal in this file.
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionBuyCoins castedAction = playerAction as PlayerActionBuyCoins;
             return castedAction.Id == Id && castedAction.Count == Count;
        }
        
        public override long GetHash()
        {
            // The long key depends only on the action type and Id. Count does not affect it.
            return MathExtension.Int32Combine((int) PlayerActionType, Id);
        }
        public override int[] GetImprint()
        {
            // There is no extra payload beyond the hash. An empty array is returned rather than
            // null, so callers can iterate it directly.
            return new int[]{};
        }

        /// <summary>
        /// Stored per instance. Among the kinds in this file, only BuyCoins reads it, in Equal.
        /// </summary>
        public override int Count { get; set; }
    }
    
    /// <summary>
    /// An emoji purchase is matched and hashed by SmileId alone. Count is ignored by both Equal and
    /// GetHash.
    /// </summary>
    public class PlayerActionBuyEmoji : PlayerAction
    {
        public int SmileId;
        public PlayerActionBuyEmoji() : base(PlayerActionTypes.BuyEmoji)
        {
            
        }
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionBuyEmoji castedAction = playerAction as PlayerActionBuyEmoji;
             return castedAction.SmileId == SmileId;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, SmileId);
        }
        public override int[] GetImprint()
        {
            return new int[]{};
        }

        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Carries no identifying field, so any BuySlot action equals any other.
    /// </summary>
    public class PlayerActionBuySlot : PlayerAction
    {
        public PlayerActionBuySlot() : base(PlayerActionTypes.BuySlot)
        {
        }
        
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                return false;
            return true;
        }

        public override long GetHash()
        {
            // With no field to combine, the hash is the action type value cast to int and widened
            // to long. Every BuySlot action therefore hashes alike.
            return (int) PlayerActionType;
        }
        
        public override int[] GetImprint()
        {
            return new int[]{};
        }

        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Matched and hashed by ChallengeId.
    /// </summary>
    public class PlayerActionChallengeWin : PlayerAction
    {
        public int ChallengeId { get; set; }

        public PlayerActionChallengeWin() : base(PlayerActionTypes.ChallengeWin)
        {
        }
        
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionChallengeWin castedAction = playerAction as PlayerActionChallengeWin;
             // If the cast yields null, the null-conditional gives a null int?, which compares as
             // not equal to ChallengeId.
             return castedAction?.ChallengeId == ChallengeId;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, ChallengeId);
        }
        
        public override int[] GetImprint()
        {
            return new int[]{};
        }

        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Matched and hashed by CheckinType.
    /// </summary>
    public class PlayerActionCheckin : PlayerAction
    {
        public int CheckinType;
        public PlayerActionCheckin() : base(PlayerActionTypes.Checkin)
        {
        }
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionCheckin castedAction = playerAction as PlayerActionCheckin;
             return castedAction.CheckinType == CheckinType;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, CheckinType);
        }
        public override int[] GetImprint()
        {
            return new int[]{};
        }
        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Identity comes from BotId only. LastDamageSmile is left out of Equal and GetHash and is
    /// exposed only through GetImprint.
    /// </summary>
    public class PlayerActionDestroyBot : PlayerAction
    {
        public int BotId { get; set; }
        public int LastDamageSmile;
        public PlayerActionDestroyBot() : base(PlayerActionTypes.DestroyBot)
        {
        }
        
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionDestroyBot castedAction = playerAction as PlayerActionDestroyBot;
             return castedAction?.BotId == BotId;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, BotId);
        }
        
        public override int[] GetImprint()
        {
            // This is the only non-empty imprint in the file: a one-element array holding
            // LastDamageSmile.
            return new[] {LastDamageSmile};
        }
        
        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Matched and hashed by LevelId. A null cast result compares as not equal.
    /// </summary>
    public class PlayerActionEnterLevel : PlayerAction
    {
        public int LevelId { get; set; }
        public PlayerActionEnterLevel() : base(PlayerActionTypes.EnterLevel)
        {

        }

        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionEnterLevel castedAction = playerAction as PlayerActionEnterLevel;
             return castedAction?.LevelId == LevelId;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, LevelId);
        }
        
        public override int[] GetImprint()
        {
            return new int[]{};
        }
        
        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Matched and hashed by Id. Count plays no part in Equal here, unlike BuyCoins.
    /// </summary>
    public class PlayerActionPutOnBodyPart : PlayerAction
    {
        public int Id;
        public PlayerActionPutOnBodyPart() : base(PlayerActionTypes.PutOnBodyPart)
        {
            
        }
        
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionPutOnBodyPart castedAction = playerAction as PlayerActionPutOnBodyPart;
             return castedAction.Id == Id;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, Id);
        }
        
        public override int[] GetImprint()
        {
            return new int[] {};
        }

        public override int Count { get; set; }
    }
    
    
    /// <summary>
    /// Matched and hashed by QuestId. A null cast result compares as not equal.
    /// </summary>
    public class PlayerActionQuestWin : PlayerAction
    {
        public int QuestId { get; set; }
        
        public PlayerActionQuestWin() : base(PlayerActionTypes.QuestWin)
        {
        }
        
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
         
             PlayerActionQuestWin castedAction = playerAction as PlayerActionQuestWin;
             return castedAction?.QuestId == QuestId;
        }
        
        public override long GetHash()
        {
            return MathExtension.Int32Combine((int) PlayerActionType, QuestId);
        }
        
        public override int[] GetImprint()
        {
            return new int[]{};
        }

        public override int Count { get; set; }
    }
    
    /// <summary>
    /// Like BuySlot, it has no identifying field: any RateMe action equals any other, and all of
    /// them hash to the type value.
    /// </summary>
    public class PlayerActionRateMe : PlayerAction
    {
        public PlayerActionRateMe() : base(PlayerActionTypes.RateMe)
        {
        }
        public override bool Equal(PlayerAction playerAction)
        {
            if (playerAction.PlayerActionType != this.PlayerActionType)
                 return false;
            
            return true;
        }
        
        public override long GetHash()
        {
            return (int) PlayerActionType;
        }
        
        public override int[] GetImprint()
        {
            return new int[]{};
        }

        public override int Count { get; set; }
    }
}
