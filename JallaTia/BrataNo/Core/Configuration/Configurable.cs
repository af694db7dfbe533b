/*
 * Base for each configuration node: Prepare fills in defaults after loading or creation.
 */
using BrataNo.Core.Logger;

namespace BrataNo.Core.Configuration
{
    public abstract class Configurable
    {
        public abstract void Prepare(ILogger logger);
    }
}
