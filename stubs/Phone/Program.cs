// Stand-in for the phone that hosts the app: it hands the app's assembly and the console to the
// platform stand-in's driver, which starts the launcher activity and takes typed commands.
using System;
using System.Reflection;

new Android.App.Driver(Assembly.Load("sollelormobilembd.Droid")).Run(Console.In, Console.Out);
