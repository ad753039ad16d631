/*
 * Tests the XML script interpreter the way runonclient uses it: the Context element is read into a
 * dictionary, and the Script element is then evaluated against it. The tests cover arithmetic,
 * comparison, service properties and methods, Foreach, script objects, New, and the error for an
 * unknown element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using dk.dalvilix.Script.XmlScript;
using dk.dalvilix.Util;
using Xunit;

namespace Sentinel.Tests
{
    public class ScriptTests
    {
        /// <summary>
        /// A plain object registered as a service, so scripts can set Value and call Add, which
        /// returns the new total.
        /// </summary>
        public class Counter
        {
            public int Value { get; set; }
            public int Add(int n) { return Value += n; }
        }

        // Has GetEnumerator without being IEnumerable.
        public class Bag
        {
            /// <summary>
            /// Enumerates 4 and 5, so the Foreach test expects 0 + 4 + 5 = 9 here, against 1 + 2 +
            /// 3 = 6 for the list.
            /// </summary>
            public IEnumerator GetEnumerator() { return new[] { 4, 5 }.GetEnumerator(); }
        }

        // As runonclient does: the Context element fills the context, then the Script element runs.
        static object Run(string context, string script, IDictionary cx = null)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<runonclient><Context>" + context + "</Context><Script>" + script + "</Script></runonclient>");
            cx = cx ?? new Context();
            // Context values arrive as text: <n>3</n> stores the string "3", which is why scripts
            // wrap Var n in Int before arithmetic.
            XmlUtil.ReadDictionary(cx, (XmlElement)doc.DocumentElement.FirstChild);
            return XmlUtil.ScriptValue((XmlElement)doc.DocumentElement.LastChild, cx);
        }

        [Fact]
        public void ArithmeticAndComparison()
        {
            // Evaluated as 1 + (2 * 3) = 7. Div of Float 5 by Integer 2 yields the float 2.5, and
            // Sub with a single operand negates it.
            Assert.Equal(7, Run("", "<Add><Integer>1</Integer><Mult><Integer>2</Integer><Integer>3</Integer></Mult></Add>"));
            Assert.Equal(2.5f, Run("", "<Div><Float>5</Float><Integer>2</Integer></Div>"));
            Assert.Equal(-4, Run("", "<Sub><Integer>4</Integer></Sub>"));
            // 2 to the 10th comes back as the double 1024.0. In Add, a string operand makes the
            // result a concatenation, with the bare text b taken as a string.
            Assert.Equal(1024.0, Run("", "<Exponentiation><Integer>2</Integer><Integer>10</Integer></Exponentiation>"));
            Assert.Equal("ab1", Run("<a>a</a>", "<Add><Var>a</Var>b<Integer>1</Integer></Add>"));
            Assert.Equal(true, Run("<n>3</n>", "<GT><Int><Var>n</Var></Int><Float>2,5</Float></GT>"));
            // EQ compares an Integer and a Float by value.
            Assert.Equal(true, Run("", "<EQ><Integer>2</Integer><Float>2</Float></EQ>"));
            Assert.Equal(false, Run("", "<LTE><Integer>3</Integer><Integer>2</Integer></LTE>"));
        }

        [Fact]
        public void ServicePropertyIsWrittenAndReadAndItsMethodCalled()
        {
            Counter c = new Counter();
            Context cx = new Context();
            cx.AddService(typeof(Counter), c);
            string svc = "<Service><Type>" + typeof(Counter).AssemblyQualifiedName + "</Type></Service>";

            // A Prop with a value sets the service's property and returns the value set.
            Assert.Equal(5, Run("", "<Prop>" + svc + "Value<Integer>5</Integer></Prop>", cx));
            // Through a SubContext as the client's read context: n lands in cx, the service is forwarded.
            Assert.Equal(8, Run("<n>3</n>", "<Method>" + svc + "Add<Int><Var>n</Var></Int></Method>", new SubContext(null, cx, true)));
            Assert.Equal("3", cx["n"]);
            // Add has already raised Value from 5 to 8 through the SubContext, and the same
            // Counter instance shows it.
            Assert.Equal(8, Run("", "<Value>" + svc + "</Value>", cx));
            Assert.Equal(8, c.Value);
        }

        [Fact]
        public void ForeachRunsItsBodyForEachItem()
        {
            foreach (object list in new object[] { new List<int> { 1, 2, 3 }, new Bag() })
            {
                Context cx = new Context();
                cx["list"] = list;
                // Var with a second child assigns and with one child reads. Foreach binds i to
                // each item, both for an IEnumerable and for a type that only has GetEnumerator.
                Assert.Equal(list is Bag ? 9 : 6, Run("", "<Var>sum<Integer>0</Integer></Var>"
                    + "<Foreach>i<Var>list</Var><Var>sum<Add><Var>sum</Var><Var>i</Var></Add></Var></Foreach><Var>sum</Var>", cx));
            }
        }

        [Fact]
        public void ScriptObjectKeepsItsMembersAndRunsItsFunction()
        {
            Context cx = new Context();
            // Object o gets member n = 2 and function times. Setting o.n to 3 before calling
            // times(5) gives 5 * 3 = 15, so the function reads the member at call time, and n
            // never reaches the outer context.
            object r = Run("", "<Var>o<Object><Var>n<Integer>2</Integer></Var>"
                + "<DefFunction>times<String>x</String><Mult><Var>x</Var><Var>n</Var></Mult></DefFunction></Object></Var>"
                + "<Prop><Var>o</Var>n<Integer>3</Integer></Prop>"
                + "<Method><Var>o</Var>times<Integer>5</Integer></Method>", cx);
            Assert.Equal(15, r);
            Assert.False(cx.ContainsKey("n"));
        }

        [Fact]
        public void NewTakesANullArgument()
        {
            // The Null element passes null as the second constructor argument.
            Assert.Equal(new DictionaryEntry("k", null), Run("", "<New><Type>System.Collections.DictionaryEntry</Type>k<Null/></New>"));
        }

        [Fact]
        public void UnknownElementNameIsAMemberThatNeedsAnObject()
        {
            // An element name that is no known operation is taken as a member name; with no object
            // before it, Run throws with this exact message.
            Exception e = Assert.Throws<Exception>(() => Run("", "<Frobnicate/>"));
            Assert.Equal("Frobnicate skal have et object som første argument", e.Message);
        }
    }
}
