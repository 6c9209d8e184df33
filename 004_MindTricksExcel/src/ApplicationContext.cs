/*
 * Holds one process-wide context whose SettingsProvider supplies settings. The first read of
 * Current, if nothing was assigned first, fills it with a built-in default context using
 * double-checked locking. The default context's SettingsProvider property creates a new
 * SettingsProvider on every read, so callers should not expect to get the same instance back.
 */
using System;
using Mind.Tricks.Excel.Providers;

namespace Mind.Tricks.Excel
{
    public abstract class ApplicationContext
    {
        private static readonly Lazy<ApplicationContext> LazyDefaultContext = new Lazy<ApplicationContext>(() => new DefaultApplicationContext());
        private static readonly object Sync = new object();
        private static ApplicationContext _applicationContext;

        public abstract ISettingsProvider SettingsProvider { get; }

        public static ApplicationContext Current
        {
            get
            {
                if (_applicationContext == null)
                {
                    lock (Sync)
                    {
                        if (_applicationContext == null)
                        {
                            _applicationContext = LazyDefaultContext.Value;
                        }
                    }
                }
                return _applicationContext;
            }
            set
            {
                // Assigning null makes the next read fall back to the lazily built default, which
                // is created at most once.
                _applicationContext = value;
            }
        }

        private class DefaultApplicationContext : ApplicationContext
        {
            public override ISettingsProvider SettingsProvider => new SettingsProvider();
        }
    }
}
