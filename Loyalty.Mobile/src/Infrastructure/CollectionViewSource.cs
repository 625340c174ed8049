using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Loyalty.Mobile.Infrastructure
{
    /// <summary>
    /// Представляет класс, который управляет обертыванием коллекции <see cref="T"/>.
    /// Предоставляет функции фильтрации и отображения элементов коллекции.
    /// </summary>
    public class CollectionViewSource<T> where T : IPermanent
    {
        /// <summary>
        /// Source holds all items and Result the filtered view. Set must run before Filter or
        /// Change, which throw otherwise.
        /// </summary>
        private Func<T, T, bool> _identityPredicate;
        private Func<T, T, bool> _orderingingPredicate;
        private Action<T> _addingItemAction;
        private Action<T> _deletingItemAction;
        private Func<T, bool> _filterPredicate;
        private bool _isSourceSet;
        private bool _isFilterSet;

        /// <summary>
        /// Коллекция источник.
        /// </summary>
        public CompletelyChangedObservableCollection<T> Source { get; private set; }

        /// <summary>
        /// Отфильтрованная коллекция.
        /// </summary>
        public CompletelyChangedObservableCollection<T> Result { get; private set; }

        /// <summary>
        /// Возвращает или задает предикат идентичности.
        /// </summary>
        public Func<T, T, bool> IdentityPredicate
        {
            get => _identityPredicate;
            set => _identityPredicate = value;
        }

        /// <summary>
        /// Инициализирует экземпляр <see cref="CollectionViewSource{T}"/>.
        /// </summary>
        public CollectionViewSource()
        {
            Source = new CompletelyChangedObservableCollection<T>();
            Result = new CompletelyChangedObservableCollection<T>();
        }

        /// <summary>
        /// Публичный метод для вызова событий фильтрации элементов коллекции
        /// с возможностью добавления/замены предиката.
        /// </summary>
        /// <param name="filterPredicate"> Фильтрующий предикат. </param>
        public void Filter(Func<T, bool> filterPredicate)
        {
            // Filter(null) reapplies the last predicate and throws if none was ever given.
            if (!_isSourceSet)
            {
                throw new Exception("Коллекция-источник не установлена.");
            }
            
            if (filterPredicate != null)
            {
                _filterPredicate = filterPredicate;
            }

            if (_filterPredicate == null)
            {
                throw new Exception("Предикат фильтра не указан.");
            }

            _isFilterSet = true;
            Result.Update(
                Source.Where(_filterPredicate),
                IdentityPredicate,
                _orderingingPredicate);
        }

        /// <summary>
        /// Устанавливает источник.
        /// </summary>
        /// <param name="sourceCollection"> Коллекция источник. </param>
        /// <param name="filterPredicate"> Фильтрующий предикат. </param>
        /// <param name="identityPredicate"> Предикат идентичности. </param>
        /// <param name="orderingingPredicate"> Предикат упорядочивания. </param>
        /// <param name="addingItemAction"> Необходимое действие при добавлении нового элемента. </param>
        /// <param name="deletingItemAction"> Необходимое действие при удалении элемента. </param>
        public void Set(IEnumerable<T> sourceCollection,
            Func<T, bool> filterPredicate,
            Func<T, T, bool> identityPredicate,
            Func<T, T, bool> orderingingPredicate,
            Action<T> addingItemAction,
            Action<T> deletingItemAction)
        {
            // Filter, identity and ordering predicates are replaced even with null, but null add
            // or delete actions keep the previous ones. A null filter makes the closing Filter
            // call throw after Source was already updated.
            _isSourceSet = true;
            _filterPredicate = filterPredicate;
            IdentityPredicate = identityPredicate;
            _orderingingPredicate = orderingingPredicate;

            if (addingItemAction != null)
            {
                _addingItemAction = addingItemAction;
            }

            if (deletingItemAction != null)
            {
                _deletingItemAction = deletingItemAction;
            }

            // Add and delete actions run for Source only. Result is rebuilt from Source by Filter.
            Source.ChangeWithPermanent(sourceCollection, IdentityPredicate,
                _orderingingPredicate, _addingItemAction, _deletingItemAction);

            Filter(null);
        }

        /// <summary>
        /// Возвращает признак того, что коллекция источник содержит элементы.
        /// </summary>
        public bool Any() => Source != null && Source.Any();

        /// <summary>
        /// Задает новую коллекцию источник.
        /// </summary>
        /// <param name="newSourceCollection"> Новая коллекция источник. </param>
        public virtual void Change(IEnumerable<T> newSourceCollection)
        {
            if (!_isSourceSet)
            {
                throw new Exception("Коллекция-источник не установлена.");
            }

            Source.ChangeWithPermanent(newSourceCollection, IdentityPredicate,
                _orderingingPredicate, _addingItemAction, _deletingItemAction);

            // Result is refreshed with the current filter, if set, but without the add and delete actions.
            Result.ChangeWithPermanent(_isFilterSet ? Source.Where(_filterPredicate) : (IEnumerable<T>)Source, IdentityPredicate,
                _orderingingPredicate);
        }

        /// <summary>
        /// Сбрасывает состояние фильтра.
        /// </summary>
        public void ResetFilter()
        {
            // Set always ends with Filter, so this flag is true after any Set.
            if (!_isFilterSet)
            {
                return;
            }

            _isFilterSet = false;
            // Result receives every Source item unfiltered. The stored predicate is kept, so
            // Filter(null) reapplies it later.
            Result.Clear();
            Source.ToList().ForEach(Result.Add);
        }
    }

    /// <summary>
    /// Представляет коллекцию, для которой доступны методы оповещения об изменении
    /// всего содержимого.
    /// </summary>
    /// <typeparam name="T"> Тип данных, хранящихся в коллекции. </typeparam>
    public class CompletelyChangedObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raised only by RaiseCompletelyChanged, never by Add, Clear or other edits.
        /// </summary>
        public event EventHandler CompletelyChanged;

        /// <summary>
        /// Отправляет сигнал об изменении всей коллекции.
        /// </summary>
        public void RaiseCompletelyChanged()
        {
            CompletelyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
