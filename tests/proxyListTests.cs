/*
 * Each test drives the proxy-list file in the program folder through new proxy instances and reads
 * the result back with getProxiesList, as MainWindow would. The constructor deletes that file, so
 * every test starts from the list that proxy builds on its own, which holds the demo entry. The
 * tests share these files, so the assembly attribute turns off parallel runs that could otherwise
 * interleave their writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the program's files and the WinINet stand-in's state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IEProxySwitch.Tests
{
    /// <summary>
    /// The proxy-list jobs through proxy, as MainWindow calls it; each test starts with no list file.
    /// </summary>
    public class proxyListTests
    {
        private readonly String listFile;

        /// <summary>
        /// xUnit builds a new instance for each Fact, so this delete runs before every test;
        /// deleting a file that is not there does not throw.
        /// </summary>
        public proxyListTests()
        {
            listFile = AppDomain.CurrentDomain.BaseDirectory + new proxy().xmlfilename;
            File.Delete(listFile);
        }

        /// <summary>
        /// A fresh proxy each time makes the check read what was saved to the file rather than
        /// anything held by the instance that wrote it.
        /// </summary>
        private static List<iProxy> list()
        {
            return new proxy().getProxiesList();
        }

        [Fact]
        public void newListHoldsDemoEntry()
        {
            iProxy demo = Assert.Single(list());
            Assert.Equal("Demo Proxy", demo.name);
            Assert.Equal("1.1.1.1:8080", demo.url);
        }

        [Fact]
        public void addKeepsEntryAndBlankNameFallsBackToUrl()
        {
            iProxy named = new proxy().addNewProxyTOList("10.0.0.1:3128", "Office");
            new proxy().addNewProxyTOList("10.0.0.2:80", " ");

            List<iProxy> proxies = list();
            Assert.Equal(3, proxies.Count);
            iProxy saved = proxies.Single(p => p.id == named.id);
            Assert.Equal("Office", saved.name);
            Assert.Equal("10.0.0.1:3128", saved.url);
            Assert.Equal("10.0.0.2:80", proxies.Single(p => p.url == "10.0.0.2:80").name);
        }

        [Fact]
        public void editChangesOnlyThatEntry()
        {
            iProxy added = new proxy().addNewProxyTOList("10.0.0.1:3128", "Office");

            // The entry to change is picked by the id inside the iProxy passed in; the demo entry
            // must come through unchanged.
            new proxy().editProxy(new iProxy("10.0.0.9:8000", "Home", added.id));

            List<iProxy> proxies = list();
            iProxy edited = proxies.Single(p => p.id == added.id);
            Assert.Equal("Home", edited.name);
            Assert.Equal("10.0.0.9:8000", edited.url);
            Assert.Contains(proxies, p => p.name == "Demo Proxy" && p.url == "1.1.1.1:8080");
        }

        [Fact]
        public void deleteRemovesOnlyThatEntry()
        {
            iProxy added = new proxy().addNewProxyTOList("10.0.0.1:3128", "Office");

            new proxy().removeProxy(added.id);

            Assert.Equal("Demo Proxy", Assert.Single(list()).name);
        }

        [Fact]
        public void importAddsEveryEntryOfFileAndRefusesEntryWithoutUrl()
        {
            String importFile = Path.Combine(Path.GetTempPath(), "ieps-import-test.xml");
            // Both entries carry the same ID "x", which does not matter here because each is added
            // again using only its URL and name.
            File.WriteAllText(importFile, "<Proxies>"
                + "<Proxy><ID>x</ID><Name>One</Name><URL>10.0.0.1:80</URL></Proxy>"
                + "<Proxy><ID>x</ID><Name>Two</Name><URL>10.0.0.2:80</URL></Proxy></Proxies>");

            proxy p = new proxy();
            List<iProxy> imported = p.getProxiesList(importFile);
            foreach (iProxy ip in imported)
            {
                p.addNewProxyTOList(ip.url, ip.name);
            }

            List<iProxy> proxies = list();
            // The order shows that additions go after the demo entry in import order.
            Assert.Equal(new[] { "Demo Proxy", "One", "Two" }, proxies.Select(x => x.name));
            Assert.Equal(new[] { "10.0.0.1:80", "10.0.0.2:80" }, proxies.Skip(1).Select(x => x.url));

            // A Proxy without a URL makes getProxiesList return null for the whole file, not a
            // list without that entry.
            File.WriteAllText(importFile, "<Proxies><Proxy><ID>x</ID><Name>One</Name></Proxy></Proxies>");
            Assert.Null(p.getProxiesList(importFile));
            File.Delete(importFile);
        }

        [Fact]
        public void clearLeavesDemoEntryAlone()
        {
            proxy p = new proxy();
            p.addNewProxyTOList("10.0.0.1:3128", "Office");

            // createNewFile clears the list back to the demo entry alone.
            p.createNewFile();

            Assert.Equal("Demo Proxy", Assert.Single(list()).name);
        }

        [Fact]
        public void addToUnparsableFileKeepsDemoAndNewEntry()
        {
            // With a file that is not XML, adding still works and leaves the demo entry followed
            // by the new one.
            File.WriteAllText(listFile, "not xml");

            new proxy().addNewProxyTOList("10.0.0.1:3128", "Office");

            Assert.Equal(new[] { "Demo Proxy", "Office" }, list().Select(x => x.name));
        }
    }
}
