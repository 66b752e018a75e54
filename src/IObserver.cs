/// <summary>
/// Observer contract with one parameterless callback, the counterpart of IObservable.
/// </summary>
public interface IObserver
{
    void UpdateObserver();

}
