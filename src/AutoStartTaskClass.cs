/*
 * Keeps the app in the current user's Windows startup list. Start subscribes to the create and
 * delete task events, which add or remove the "MyApplication" value under the Run key of
 * Registry.CurrentUser; that value points at AutoStart.bat in the app's base directory. CheckTask
 * reports whether the value exists.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace BoberMate
{
    public class AutoStartTaskClass
    {
        private MainWindow _mainWindow { get { return Application.Current.MainWindow as MainWindow; } }

        public void Start()
        {
            EventManager.CreatedTask += CreateTask;
            EventManager.DeletedTask += DeleteTask;
        }

        //Создание задачи
        private void CreateTask()
        {
            try
            {
                string batFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoStart.bat");
                string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

                // The key is opened writable; if it can't be opened, the user is told and nothing
                // is written. An existing value is left as it is, even if it points elsewhere.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    if (key == null)
                    {
                        MessageBox.Show("Не удалось получить доступ к реестру.");
                        return;
                    }

                    string valueName = "MyApplication";

                    if (key.GetValue(valueName) == null)
                    {
                        key.SetValue(valueName, batFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при создании задачи: " + ex.Message);
            }
            
        }

        //Удаление задачи
        private void DeleteTask()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key != null)
                    {
                        // Passing false makes a missing value no error, so deleting twice does no
                        // harm.
                        key.DeleteValue("MyApplication", false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при удалении задачи: " + ex.Message);
            }            
        }

        //Задача существует?
        private bool CheckTask()
        {
            // Any exception, or a key that can't be opened, counts as no task.
            try
            {
                string valueName = "MyApplication";
                string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    if (key == null)
                    {
                        Console.WriteLine("Не удалось получить доступ к ключу реестра.");
                        return false;
                    }

                    if (key.GetValue(valueName) != null)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
