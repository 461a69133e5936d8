/*
 * Runs a state machine whose states are delegates, called with a step value: constructor on entry,
 * tick once per frame, destructor on exit. ChangeState only queues the next state. The next Tick
 * runs UpdateState, which tears down the current state, enters the queued one and reports the
 * switch through ChangedState, then ticks whichever state is current.
 */
using Paris.System.Utilities;

namespace Paris.System.FSM
{
    public class FSM
    {        
        public enum StateStep { SS_Constructor, SS_Tick, SS_Destructor };
        public delegate void State(StateStep i_stateStep, Microsoft.Xna.Framework.GameTime gameTime);

        State m_currentState;           
        State m_nextState;             
        bool m_bChangedState;

        public bool ChangedState
        {
            get { return m_bChangedState; }
        }

        public void Init()
        {
            m_currentState = null;
            m_nextState = null;
            m_bChangedState = false;
        }

        public void Tick(Microsoft.Xna.Framework.GameTime gameTime)
        {
            m_bChangedState = UpdateState();

            // execute the current state function
            if (m_currentState != null)
            {
                m_currentState(StateStep.SS_Tick, gameTime);
            }
        }

        public void Uninit()
        {
            m_currentState = null;
            m_nextState = null;
            m_bChangedState = false;
        }

        /// <summary>
        /// Enters the new state at once without calling the old state's destructor step;
        /// constructor and destructor calls pass null for the game time.
        /// </summary>
        public void SetState(State newState)
        {
            m_currentState = newState;
            m_currentState( StateStep.SS_Constructor, null);
        }

        public void ChangeState(State newState)
        {
            // Several calls before the next Tick overwrite each other, so only the last queued
            // state is entered.
            m_nextState = newState;
        }

        public bool UpdateState()
        {
            if (m_nextState != null)
            {
                if (m_currentState != null)
                {
                    m_currentState(StateStep.SS_Destructor, null);
                }
                m_currentState = m_nextState;
                m_currentState(StateStep.SS_Constructor, null);
                m_nextState = null;
                return true;
            }
            return false;
        }
    }
}
