/*
 * Holds the channel limits and per-module, option and operation counts that an analytics server is
 * licensed for, with value semantics over the list contents. Equality compares the lists element
 * by element in order, and the hash combines element hashes so that equal licenses always hash
 * alike.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace LicenseServer.Domain;

public record AnalyticsServerLicense( uint MaxChannels,
                                      uint MaxExternalChannels,
                                      IReadOnlyList<ModulesLicense> Modules,
                                      IReadOnlyList<ModulesOptionLicense> Options,
                                      IReadOnlyList<OperationLicense> Operations ) 
{
    /// <summary>
    /// Replaces default record equality, which would compare the list references, with element-wise
    /// comparison that relies on each item record's own value equality.
    /// </summary>
    public virtual bool Equals( AnalyticsServerLicense? other )
    {
        if ( other is null )
            return false;

        if ( ReferenceEquals( this,
                              other ) )
            return true;

        return MaxChannels == other.MaxChannels &&
               MaxExternalChannels == other.MaxExternalChannels &&
               Modules.SequenceEqual( other.Modules ) &&
               Options.SequenceEqual( other.Options ) &&
               Operations.SequenceEqual( other.Operations );
    }

    public override int GetHashCode()
    {
        // MaxExternalChannels is left out of the hash; this is still consistent because Equals
        // only adds conditions. Example: MaxChannels 2 seeds 2, and the Modules fold starts from
        // 794.
        int hash = (int)MaxChannels;
        // XOR makes each list's contribution independent of item order, and equal sequences always
        // give the same value.
        hash = Modules.Aggregate( hash * 397,
                                  ( acc,
                                    m ) => acc ^ m.GetHashCode() );
        hash = Options.Aggregate( hash * 397,
                                  ( acc,
                                    o ) => acc ^ o.GetHashCode() );
        hash = Operations.Aggregate( hash * 397,
                                     ( acc,
                                       o ) => acc ^ o.GetHashCode() );
        return hash;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append( nameof(AnalyticsServerLicense) );
        sb.Append( " { " );
        if ( PrintMembers( sb ) )
            sb.Append( ' ' );
        sb.Append( '}' );
        return sb.ToString();
    }

    protected virtual bool PrintMembers( StringBuilder builder )
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing deeply nested values.
        RuntimeHelpers.EnsureSufficientExecutionStack();                
        
        builder.Append( nameof(MaxChannels) );
        builder.Append( " = " );
        builder.Append( MaxChannels.ToString() );
        builder.Append( ", " );
        builder.Append( nameof(Modules) );
        builder.Append( " = " );
        // Each list is appended through its own ToString.
        builder.Append( Modules );
        builder.Append( ", " );
        builder.Append( nameof(Options) );
        builder.Append( " = " );
        builder.Append( Options );
        builder.Append( ", " );
        builder.Append( nameof(Operations) );
        builder.Append( " = " );
        builder.Append( Operations );

        return true;

    }
}
