/// <summary>
/// Typed PlayerPrefs entry whose Value calls the subclass GetValue or SetValue on every access,
/// keeping no cached copy. The key and default are fixed at construction.
/// </summary>
public abstract class SerializedPrefsValue<T>
{
    protected string _prefsName;
    protected T _defaultValue;

    public T Value
    {
        get
        {
            return GetValue();
        }

        set
        {
            SetValue(value);
        }
    }

    public SerializedPrefsValue(string prefsName, T defaultValue)
    {
        _prefsName = prefsName;
        _defaultValue = defaultValue;
    }

    protected abstract T GetValue();

    protected abstract void SetValue(T value);
}
