/*
 * Relays Unity's lifecycle into the GameSystems singleton: Awake sets up scene systems, Update and
 * FixedUpdate tick the update lists, and OnDestroy tears the scene systems down.
 */
using UnityEngine;

namespace SYDENOR
{
    public class GameSystemRuntime : MonoBehaviour
    {
        GameSystems _systems;

        void Awake()
        {
            _systems = GameSystems.instance;
            _systems.OnSceneAwake();
        }

        // Update is called once per frame
        void Update()
        {
            _systems.OnUpdate();
        }

        void FixedUpdate()
        {
            _systems.OnFixedUpdate();
        }

        void OnDestroy()
        {
            _systems.OnSceneDestroy();
            _systems = null;
        }
    }
}
