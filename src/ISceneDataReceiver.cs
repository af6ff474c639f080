namespace BeastBreaker
{
    // A component of a scene that receives the scene's data once the scene is built.
    public interface ISceneDataReceiver
    {
        void OnReceivedData(SceneData data);
    }
}
