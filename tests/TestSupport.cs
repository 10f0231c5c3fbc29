// Each test starts from a clean engine loop, fresh game singletons and its own data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using aldetor.transactions;
using aldetor.transactions.db;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace aldetor.tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            EngineLoop.Reset();
            ResetSingletons();
            DataPath = Path.Combine(Path.GetTempPath(), "aldetor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            ResetSingletons();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// A start of the game over the data folder as Lifecycle.Start makes it: fresh singletons,
        /// the transaction registry, then the DB.
        /// </summary>
        protected static TransactionDBManager StartGame()
        {
            ResetSingletons();
            TransactionDBSetup.Setup();
            RunToEnd(TransactionDBManager.Instance.Initialize());
            Assert.True(TransactionDBManager.Instance.IsReady);
            return TransactionDBManager.Instance;
        }

        /// <summary>
        /// The first start: StartGame and the new game's InitGameTransaction.
        /// </summary>
        protected static void StartNewGame(string _abGroup = null)
        {
            StartGame();
            InitGameTransaction init = new InitGameTransaction();
            init.SetABGroup(_abGroup);
            Apply(init);
        }

        /// <summary>
        /// Applies transactions through the manager as the game does; each must be taken.
        /// </summary>
        protected static void Apply(params TransactionV1[] _transactions)
        {
            foreach (TransactionV1 transaction in _transactions)
            {
                Assert.True(TransactionDBManager.Instance.ApplyTransaction(transaction), transaction.GetType().Name);
            }
        }

        /// <summary>
        /// Runs a coroutine and the coroutines it yields to their end, without frames.
        /// </summary>
        protected static void RunToEnd(IEnumerator _routine)
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(_routine);
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator)
                {
                    stack.Push((IEnumerator)top.Current);
                }
            }
        }

        /// <summary>
        /// Reads or sets a serialized field as the editor would, searching the base classes too.
        /// </summary>
        protected static object GetField(object _target, string _name)
        {
            return findField(_target, _name).GetValue(_target);
        }

        protected static void SetField(object _target, string _name, object _value)
        {
            findField(_target, _name).SetValue(_target, _value);
        }

        private static FieldInfo findField(object _target, string _name)
        {
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return field;
                }
            }
            throw new ArgumentException(_name);
        }

        /// <summary>
        /// Drops every lazily made game singleton (a static field named instance that holds its own
        /// class), so the next access makes a new one, as at a new start of the game.
        /// </summary>
        protected static void ResetSingletons()
        {
            foreach (Type type in typeof(aldetor.transactions.TransactionManager).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (string.Equals(field.Name, "instance", StringComparison.OrdinalIgnoreCase) && field.FieldType == type && !field.IsInitOnly)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }
    }
}
