/*
 * Runs an action on another thread and waits for it a limited time. When the action has not
 * finished in time, or it threw, the timeout action runs instead.
 */
using System;
using System.Threading.Tasks;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 超时检测工具类
    /// </summary>
    public class TimeoutCheckerTool
    {
        private readonly Action action;
        private readonly Action timeoutAction;

        /// <param name="action">要执行的动作</param>
        /// <param name="timeoutAction">超时后执行的动作</param>
        public TimeoutCheckerTool(Action action, Action timeoutAction)
        {
            this.action = action;
            this.timeoutAction = timeoutAction;
        }

        /// <summary>
        /// 等待动作完成
        /// </summary>
        /// <param name="milliseconds">等待毫秒数</param>
        /// <returns>超时或异常返回true，按时完成返回false</returns>
        public bool Wait(int milliseconds)
        {
            Task task = Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
            bool finished;
            try
            {
                finished = task.Wait(milliseconds);
            }
            catch (AggregateException)
            {
                finished = false;
            }
            if (finished)
            {
                return false;
            }
            timeoutAction();
            return true;
        }
    }
}
