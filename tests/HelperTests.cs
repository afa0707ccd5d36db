/*
 * Exercises the library's small helper extensions and emulations, each test against its own inline
 * values, so no state is shared between tests. Failures are checked by exact exception type.
 * Contract and lookup failures raise InvalidOperationException, argument guards raise
 * ArgumentException, and a visitor miss raises KeyNotFoundException. Null inputs are covered where
 * a helper is meant to tolerate them, as with IsNullOrWhiteSpace, ArrayToString and SafeDispose.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Lantevan.Lss.Common.DotNet4Emulation;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Common.Patterns.Visitors;
using Xunit;

namespace Lantevan.Lss.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ContractsThrowOnFalse()
        {
            // A true condition returns without effect, and only false throws.
            ContractsEmulation.Requires(true);
            ContractsEmulation.Ensures(true);
            Assert.Throws<InvalidOperationException>(() => ContractsEmulation.Requires(false));
            Assert.Throws<InvalidOperationException>(() => ContractsEmulation.Ensures(false));
        }

        [Fact]
        public void LazyEmulationRunsTheFactoryOnce()
        {
            var calls = 0;
            // The factory returns its own call number, so the value shows which call produced it.
            var lazy = new LazyEmulation<int>(() => ++calls);

            Assert.Equal(1, lazy.Value);
            Assert.Equal(1, lazy.Value);
            // The second read was served from the stored value, so the factory ran only once.
            Assert.Equal(1, calls);
            // Assert.Throws matches the exact type, so a null factory raises ArgumentException
            // itself and not a subclass.
            Assert.Throws<ArgumentException>(() => new LazyEmulation<int>(null));
        }

        [Fact]
        public void LazyEmulationRetriesAFactoryThatThrew()
        {
            var calls = 0;
            var lazy = new LazyEmulation<int>(() =>
            {
                // Only the first call throws. The failure is not remembered, so the next read
                // calls the factory again and gets 2.
                if (++calls == 1) throw new InvalidOperationException();
                return calls;
            });

            Assert.Throws<InvalidOperationException>(() => lazy.Value);
            Assert.Equal(2, lazy.Value);
        }

        [Fact]
        public void GuardsThrowArgumentException()
        {
            Assert.True(((string) null).IsNullOrWhiteSpace());
            // Tabs count as whitespace, while text with surrounding spaces is not blank.
            Assert.True(" \t".IsNullOrWhiteSpace());
            Assert.False(" a ".IsNullOrWhiteSpace());

            "a".AssertNotNullOrWhiteSpace("text");
            // As with the other guards here, the exact type is ArgumentException, even for null
            // input.
            Assert.Throws<ArgumentException>(() => " ".AssertNotNullOrWhiteSpace("text"));
            Assert.Throws<ArgumentException>(() => ((object) null).AssertNotNull("value"));
            new[] {1}.AssertNotEmpty("items");
            Assert.Throws<ArgumentException>(() => new int[0].AssertNotEmpty("items"));
            // A null array fails the same guard as an empty one.
            Assert.Throws<ArgumentException>(() => ((int[]) null).AssertNotEmpty("items"));
        }

        [Fact]
        public void AssemblyNamesComeFromAttributes()
        {
            // Builds a run-only dynamic assembly that carries only a company attribute. With no
            // product attribute present, the product reader has to fall back to an empty string.
            var company = new CustomAttributeBuilder(
                typeof (AssemblyCompanyAttribute).GetConstructor(new[] {typeof (string)}), new object[] {"Lantevan"});
            var assembly = AssemblyBuilder.DefineDynamicAssembly(
                new AssemblyName("CompanyOnly"), AssemblyBuilderAccess.Run, new[] {company});

            Assert.Equal("Lantevan", assembly.GetCompanyName());
            Assert.Equal("", assembly.GetProductName());
        }

        [Fact]
        public void DatesUseTheUserInterfaceFormats()
        {
            var date = new DateTime(2026, 3, 4, 9, 5, 0);

            // The asserted output shows the format: two-digit day, month and year joined by dots,
            // then hours and minutes. The short form drops the time.
            Assert.Equal("04.03.26 09:05", date.ToLongUserInterfaceDate());
            Assert.Equal("04.03.26", date.ToShortUserInterfaceDate());
        }

        [Fact]
        public void SafeDisposeSwallowsOrHandsOnTheException()
        {
            ((IDisposable) null).SafeDispose();
            // Neither a null reference nor a Dispose that throws escapes when no handler is given.
            new FailingDisposable().SafeDispose();

            Exception handled = null;
            // With a handler, the exception from Dispose is passed to it.
            new FailingDisposable().SafeDispose(x => handled = x);
            Assert.IsType<NotSupportedException>(handled);
        }

        [Fact]
        public void ContainsFlagChecksBitsOfTheSameEnum()
        {
            var usages = X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment;

            Assert.True(usages.ContainsFlag(X509KeyUsageFlags.DigitalSignature));
            Assert.False(usages.ContainsFlag(X509KeyUsageFlags.CrlSign));
            // A flag from a different enum type throws instead of being compared by raw value.
            Assert.Throws<InvalidOperationException>(() => usages.ContainsFlag(DayOfWeek.Monday));
        }

        [Fact]
        public void SequenceHelpers()
        {
            // Elements are wrapped in braces and joined with comma-space. An empty array gives
            // "{}", while null gives an empty string.
            Assert.Equal("{1, 2}", new[] {1, 2}.ArrayToString());
            Assert.Equal("{}", new int[0].ArrayToString());
            Assert.Equal("", ((int[]) null).ArrayToString());

            var seen = new List<int>();
            // Iter calls the action once per element, in order.
            new[] {1, 2}.Iter(seen.Add);
            Assert.Equal(new[] {1, 2}, seen);
        }

        [Fact]
        public void XmlAttributes()
        {
            // "TRUE" reads as true, so case does not matter. "1" reads as false, so numbers are
            // not taken as true. A missing attribute gives the default, while GetAttributeValue
            // throws for it.
            var element = XElement.Parse("<a name=\"x\" on=\"TRUE\" off=\"1\" />");

            Assert.Equal("x", element.GetAttributeValue("name"));
            Assert.Throws<InvalidOperationException>(() => element.GetAttributeValue("missing"));
            Assert.True(element.GetBoolAttributeOrDefault("on", false));
            Assert.False(element.GetBoolAttributeOrDefault("off", true));
            Assert.True(element.GetBoolAttributeOrDefault("missing", true));
        }

        [Fact]
        public void VisitorDispatchesByRuntimeType()
        {
            var visitor = VisitorFactory.For<Exception, string>();
            visitor.Register<ArgumentException>(x => "argument");
            visitor.Register<FormatException>(x => "format");
            Exception value = new FormatException();

            // Dispatch uses the runtime type FormatException, even though the static type is
            // Exception.
            Assert.Equal("format", visitor.Visit(value));
            Assert.True(visitor.HasRegistrationFor(value));
            // ArgumentNullException derives from ArgumentException, yet no registration is found,
            // so lookup matches only the exact runtime type.
            Assert.False(visitor.HasRegistrationFor(new ArgumentNullException()));

            // Registering the same type again replaces its handler without an error.
            visitor.Register<FormatException>(x => "replaced");
            Assert.Equal("replaced", visitor.Visit(value));
            Assert.Throws<KeyNotFoundException>(() => visitor.Visit(new Exception()));
        }

        /// <summary>
        /// Dispose always throws, which gives SafeDispose a failure to swallow or hand on.
        /// </summary>
        private sealed class FailingDisposable : IDisposable
        {
            public void Dispose()
            {
                throw new NotSupportedException();
            }
        }
    }
}
