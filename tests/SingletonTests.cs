/*
 * Checks that Singleton builds one shared instance through a private parameterless constructor and
 * refuses types that lack one.
 */
using Solrevia.ApplicationBlocks.Utils;
using Xunit;

namespace Solrevia.ApplicationBlocks.Tests
{
    public class SingletonTests
    {
        public class PrivateRegistry { private PrivateRegistry() { } }
        public class InternalRegistry { internal InternalRegistry() { } }
        public class NamedRegistry { public NamedRegistry(string name) { } }

        [Fact]
        public void Instance_CreatesOneObjectThroughAPrivateConstructor()
        {
            PrivateRegistry registry = Singleton<PrivateRegistry>.Instance;
            Assert.NotNull(registry);
            Assert.Same(registry, Singleton<PrivateRegistry>.Instance);
        }

        [Fact]
        public void Instance_RejectsAnInternalOrMissingParameterlessConstructor()
        {
            // An internal constructor is not accepted, and a type whose only constructor takes a
            // parameter is refused the same way, each with SingletonException.
            Assert.Throws<SingletonException>(() => Singleton<InternalRegistry>.Instance);
            Assert.Throws<SingletonException>(() => Singleton<NamedRegistry>.Instance);
        }
    }
}
