/*
 * Carries a damage amount and kind, plus an ID drawn from one counter shared by all instances,
 * which GameObject2d uses to process each hit only once.
 */
namespace Paris.Damage
{
    public class DamageInfo
    {
        /// <summary>
        /// Never reset here, so IDs run 0, 1, 2, and so on for the life of the process.
        /// </summary>
        static int m_nextDamageId = 0;
        
        public enum DamageType
        {
            DamageType_Push,
            DamageType_Kick
        }

        DamageType m_damageType;
        int m_damageId;
        int m_damage;

        public DamageInfo(int i_dmg, DamageType i_damageType)
        {
            m_damage = i_dmg;
            m_damageType = i_damageType;
            m_damageId = m_nextDamageId++;
        }

        public int Damage
        {
            get { return m_damage; }
        }

        public int DamageID
        {
            get { return m_damageId; }
        }

        public DamageType TypeOfDamage
        {
            get { return m_damageType; }
        }
    }
}
