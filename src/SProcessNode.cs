/*
 * Owns one root node and ticks it through updateProcessNode, with static helpers that build the
 * node types. The default root is a ParallelNode built with alwaysRun, which never finishes, so
 * IsRootActive stays true and any children added to it are updated on every tick.
 */
namespace SYDENOR
{
    public class SProcessNode
    {
        private BaseNode _rootNode = new ParallelNode(true);

        public static SequenceNode CreateSequence()
        {
            return new SequenceNode();
        }

        public static ParallelNode CreateParallel()
        {
            return new ParallelNode();
        }

        public static WaitSecondNode CreateWaitTime(float second)
        {
            var node = new WaitSecondNode();
            // Only the wait length is set here; the timer starts when the node is reset or first
            // updated.
            node.SetWaitSecond(second);
            return node;
        }

        public static DebugNode CreateDebug(string info)
        {
            return new DebugNode() {_info = info};
        }

        public static ActionNode CreateAction()
        {
            return new ActionNode();
        }

        public void SetRoot(BaseNode root)
        {
            _rootNode = root;
        }

        public BaseNode GetRoot()
        {
            return _rootNode;
        }

        public void updateProcessNode()
        {
            if (_rootNode != null)
                _rootNode.NodeUpdate();
        }

        public bool IsRootActive()
        {
            return _rootNode.IsNodeActive();
        }
    }
}
