using System;
using System.Collections.Generic;
using System.Globalization;
using TelreRex.Client.VirtualTree.ViewCollections.Managers;

namespace TelreRex.Client.VirtualTree.ViewCollections
{
    /// <summary>
    /// Для создания экземпляров класса <see cref="HierarchyCollectionView{T}"/>.
    /// </summary>
    public static class HierarchyCollectionViewFactory
    {
        /// <summary>
        /// Создает коллекцию для <see cref="System.Windows.Controls.ItemsControl"/>
        /// </summary>
        /// <typeparam name="T">Тип элементов <paramref name="source"/></typeparam>
        /// <param name="source">Корневые элементы</param>
        /// <param name="getChildren">Получает дочерние элементы</param>
        /// <param name="order">Менеджер сортировки. По умолчанию, сортирует по именам строк, с учетом локали потока</param>
        /// <param name="expand">Менеджер разворотов. По умолчанию, разворачивает все свойства, которые реализуют <see cref="IExpandable"/></param>
        /// <returns>Возвращает коллекцию <paramref name="source"/>, в которой дочерние все элементы для элементов <paramref name="source"/> получаются с помощью метода <paramref name="getChildren"/></returns>
        /// <exception cref="ArgumentNullException">Если <paramref name="source"/> или <paramref name="getChildren"/> - <see langword="null"/></exception>
        public static HierarchyCollectionView<T> GetCollectionView<T>(IList<T> source, Func<T, IList<T>> getChildren, IOrderManager<T> order = null, IExpandManager expand = null)
        {
            // Without an order manager, sorting falls back to the thread's current culture at
            // construction time, so the same data can sort differently on machines with other
            // locales.
            if (order == null)
                order = new DefaultOrderManager<T>(CultureInfo.CurrentCulture);

            // Without an expand manager, every property implementing IExpandable is expanded by
            // default.
            if (expand == null)
                expand = new DefaultExpandManager();

            // Null checks on source and getChildren are not done here; the documented
            // ArgumentNullException has to come from the view or decorator constructor.
            return new HierarchyCollectionView<T>(source, getChildren, order, expand);
        }
    }
}
