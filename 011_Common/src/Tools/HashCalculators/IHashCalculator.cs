using System;

namespace Common.Tools.HashCalculators
{
    public interface IHashCalculator
    {
        Guid GetHash();
    }
}
