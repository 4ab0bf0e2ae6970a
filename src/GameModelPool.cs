/// <summary>
/// Pools scene models by model path.
/// </summary>
public class GameModelPool
{
    // TODO(issue 10)
    public void FreeModel(GameModelItem item) { }
    public void DestroyModel(GameModelItem item) { }
}
