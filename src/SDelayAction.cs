/*
 * Runs one delayed action per trigger: after _delayTime seconds it either sends OnDelayAction to
 * the components on this GameObject or destroys the object. The wait starts on enable when
 * _triggerWhenActive is set, or when TriggerDelayAction is called. Either start cancels a wait
 * that is already running, so the delay counts from the latest trigger.
 */
using System.Collections;
using UnityEngine;

namespace SYDENOR
{
    public class SDelayAction : MonoBehaviour
    {
        public enum ActionType
        {
            Message,
            Destroy,
        }

        public float _delayTime;
        [Tooltip("true激活即触发，否则手动触发")]
        public bool _triggerWhenActive = true;
        public bool _inPool = false;
        public ActionType _actionType;

        public void TriggerDelayAction()
        {
            StopAllCoroutines();
            StartCoroutine(updateDelayAction());
        }

        private void OnEnable()
        {
            if ( _triggerWhenActive )
            {
                StopAllCoroutines();
                StartCoroutine(updateDelayAction());
            }
        }

        IEnumerator updateDelayAction()
        {
            yield return new WaitForSeconds(_delayTime);
            switch ( _actionType )
            {
                case ActionType.Message:
                    call_action();
                    break;
                case ActionType.Destroy:
                    call_destroy();
                    break;
            }
        }

        void call_action()
        {
            SendMessage("OnDelayAction");
        }

        void call_destroy()
        {
            // With _inPool set, the Destroy action does nothing.
            if ( !_inPool )
            {
                Destroy(gameObject);
            }
        }

    }
}
