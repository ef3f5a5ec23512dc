using UnityEngine;

// скрипт для работы с пулом объектов
// T - любой объект с компонентом MonoBehaviour
public class PoolManager<T> where T : MonoBehaviour
{

    //текущий пул объектов
    private T[] pool;

    // размер пула
    private int curPoolSize;

    // родитель для всех объектов - нужен для структурирования иерархии сцены
    private Transform container;

    // объект, экземпляры которого будут составлять пул объектов
    private GameObject prefab;

    // конструктор скрипта
    public PoolManager(Transform container, GameObject prefab)
    {
        // инициализируем пул как массив компонентов типа Т размерностью один элемент
        // размер массива будет динамически меняться в зависимости от потребностей
        pool = new T[1];

        this.container = container;
        this.prefab = prefab;

        // инициализируем текущий размер пула
        curPoolSize = 0;
    }

    public int CurPoolSize
    {
        get
        {
            return curPoolSize;
        }
    }


    /// <summary>
    /// The pool only grows and never shrinks.
    /// </summary>
    public void checkPoolResize(int newSize)
    {
        if (newSize > curPoolSize)
        {
            resizePool(newSize);
        }
    }
    private void resizePool(int newSize)
    {
        // временный массив для хранения текущих объектов из пула
        T[] tempArray = new T[newSize];

        // проверяем, не пустой ли был пул
        if (pool != null)
        {
            // если текущий пул был не пуст, идем по каждому элементу и сохраняем его в нашем временном
            // массиве
            for (int i = 0; i < pool.Length; i++)
            {
                // Existing entries keep their indices, so earlier getFromPool indices stay valid.
                if (pool[i] != null)
                {
                    tempArray[i] = pool[i];
                }
            }
        }

        // присваиваем нашему пулу новый размер за счет переприсваивания ссылки на массив
        pool = tempArray;

        // после того как сохранению подлежат все уже существующие объекты, можем добавить новые
        // экземпляры объекта в пул
        for (int i = curPoolSize; i < newSize; i++)
        {
            // инициализруем экземпляр объекта в сцене
            GameObject g = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);

            // по условиям задачи, объект должен быть помещен в родительский контейнер
            g.transform.SetParent(container);

            // корректируем локальный масштаб объекта на случай, если его размер отличается
            g.transform.localScale = Vector3.one;

            // сразу после инициализации - деактивируем объект
            g.SetActive(false);

            // помещаем новый инициализированный и деактивированный объект в пул
            pool[i] = g.GetComponent<T>();
        }

        // полный проход закончен, обновляем текущий пул
        curPoolSize = newSize;
    }

    // метод для получения объекта из пула
    public T getFromPool(int i)
    {
        // The index must be below CurPoolSize; there is no bounds check.
        if (!pool[i].gameObject.activeInHierarchy)
        {
            // если для пула был запрошен неактивный объект - возвращаем его в активное состояние
            pool[i].gameObject.SetActive(true);
        }

        // возвращаем запрошенный по индексу объект из пула
        return pool[i];
    }

    // метод для возвращения всех объектов в пул
    // startFrom - значительная оптимизация для нашей задачи детектирует, с какого индекса в
    // пуле начинает возвращаться объект в неактивное состояние

    // Применительно к нашей задаче - при вызове функции, например, когда был произведен сброс
    // с 5101 строки, нам нет смысла проходить по первым 5100 элементам пула,
    // у них состояния не меняются, и мы можем начать проход с 5101 элемента

    public void backToPool(int startFrom)
    {
        // Objects that are already inactive are skipped.
        for (int i = startFrom; i < curPoolSize; i++)
        {
            if (pool[i].gameObject.activeInHierarchy)
            {
                pool[i].gameObject.SetActive(false);
            }
        }
    }
}
