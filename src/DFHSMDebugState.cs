/*
 * State that logs its full state name on enter and exit on top of the base behaviour, for tracing
 * transitions of an HSM whose user type is a Unity Object.
 */
namespace SYDENOR
{
    using UnityEngine;

    public class DFHSMDebugState : HSMState<Object>
    {
        public override void Enter()
        {
            base.Enter();
            SLog.Print( _stateName + " >> enter" );
        }
        public override void Exit()
        {
            base.Exit();
            SLog.Print( _stateName + " >> exit" );
        }
    }
}
