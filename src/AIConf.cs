using System;

namespace SYDENOR
{
    /// <summary>
    /// Layer names that AIHelper.InitByAIConf builds its masks from.
    /// </summary>
    [Serializable]
    public class AIConf
    {
        public string LayerEnemy;
        public string LayerPlayer;
        public string LayerSearchTarget;
        public string LayerInteraction;
    }
}
