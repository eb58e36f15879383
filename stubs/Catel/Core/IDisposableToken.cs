// Stands in for Catel's Catel.IDisposableToken<T>: a token that undoes on Dispose what it did when made.
using System;

namespace Catel;

public interface IDisposableToken<T> : IDisposable
{
    T Instance { get; }
}
