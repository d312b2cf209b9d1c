/*
 * Starts and stops the plugin inside the host. The constructor first configures Serilog to write
 * to Sentry and to the host log. It then initializes the SailPlay context and ViewSession and
 * hands the subscription stack to Main.Run. Dispose works in reverse: it stops Main, disposes the
 * stacked subscriptions newest first, shuts ViewSession down and then flushes Serilog. Failures at
 * startup and shutdown are caught and written to the host log, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Plugin.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    /// <summary>
    /// Основной класс плагина
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Стек подписок
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            // Created outside the try so Dispose can still drain it when startup fails partway.
            subscriptions = new Stack<IDisposable>();
            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);

                // Warning level passes Sentry's MinimumEventLevel, so each start is reported as a
                // Sentry event, not only as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Written to the host log directly, since Serilog may not be configured if the
                // failure came from InitializeLogger; the exception is not rethrown.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Инициализирует зависимости
        /// </summary>
        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        /// <summary>
        /// Инициализирует логгер
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and above are kept as breadcrumbs, up to 100, and attached to
                    // later events; only Warning and above are sent as events.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    // These tags are read once here, so they describe the terminal and restaurant
                    // at startup; if the host calls throw, logger creation fails and the
                    // constructor's catch logs it.
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        /// Выполняет прекращение работы плагина
        /// </summary>
        public void Dispose()
        {
            // Each shutdown step has its own try so one failure does not skip the rest;
            // InvalidComObjectException is dropped silently, and any other exception goes to the
            // host log.
            try
            {
                Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Subscriptions are disposed newest first; Pop runs before Dispose, so a throwing
            // subscription is still removed and the loop ends.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushed after all other steps so pending Sentry events are sent; the last message
            // uses the host log because Serilog is now closed.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
