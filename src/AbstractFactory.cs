/// <summary>
/// Factory base whose lookups return null unless overridden; GetObject&lt;A&gt; casts
/// GetObject(value) with as, so a type mismatch also gives null.
/// </summary>
public abstract class AbstractFactory<T, U> where T : class
{
    protected virtual void Filling()
    {
    }

    public virtual T GetObject()
    {
        return null;
    }

    public A GetObject<A>(U value) where A : class
    {
        return GetObject(value) as A;
    }

    public virtual T GetObject(U value)
    {
        return null;
    }
}
