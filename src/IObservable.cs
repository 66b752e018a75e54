/// <summary>
/// Subject side of an observer pattern, which keeps a set of IObserver instances and notifies them.
/// </summary>
public interface IObservable
{
    void AddObserver(IObserver observer);

    void RemoveObserver(IObserver observer);

    void NotifyObservers();

}
