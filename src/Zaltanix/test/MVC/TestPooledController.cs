/*
 * Sample MVC scene for pooled controllers. It holds Animal and Laser models with their views, a
 * controller for each, and a Zenject installer that binds the scene's controllers plus two small
 * injected services. TestPooledController initializes the controllers in Start; DoTest then frees
 * all views and shows rows of plain animals, cats, dogs and monkeys. Each AnimalView shows its
 * model's Laser through the injected LaserController and frees that laser view again in Clean, so
 * the animal and laser pools are used together.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Test.MVC
{
    public class AnimalsController : PooledController<Animal, AnimalView>
    {
    }

    public class LaserController : PooledController<Laser, LaserView>
    {
    }

    public class PurrController
    {
        public string GeneratePurr()
        {
            return "Purr";
        }
    }

    public class DIAnimalsInstaller : Zenject.MonoInstaller
    {
        public AnimalsController AnimalsController;
        public LaserController LaserController;

        public override void InstallBindings()
        {
            // FromInstance binds the controllers assigned to this installer's fields, so injected
            // views receive those same scene objects.
            Container.BindAllInterfacesAndSelf<LaserController>().To<LaserController>().FromInstance(LaserController).AsSingle();
            Container.BindAllInterfacesAndSelf<AnimalsController>().To<AnimalsController>().FromInstance(AnimalsController).AsSingle();

            Container.BindAllInterfacesAndSelf<PurrController>().To<PurrController>().AsSingle();
            // Binding all interfaces includes IInitializable, so Zenject calls Initialize on this
            // system at startup.
            Container.BindAllInterfacesAndSelf<TestMvcInjectedSystem>().To<TestMvcInjectedSystem>().AsSingle();
        }
    }

    public class TestMvcInjectedSystem : Zenject.IInitializable
    {
        private int _min;
        private int _max;

        public void Initialize()
        {
            // Integer Random.Range excludes its maximum. _min is 0 to 4 and _max runs from _min up
            // to 2 * _min - 1: _min = 3 gives 3 to 5, while _min = 0 gives Range(0, 0), which
            // returns 0.
            _min = Random.Range(0, 5);
            _max = Random.Range(_min, _min * 2);
        }

        public string GenerateString()
        {
            // Produces text such as "[3...4]", appended to each animal's spoken line.
            return $"[{_min}...{_max}]";
        }
    }

    public class Animal : IModel
    {
        public string Id { get; set; }

        public virtual string Talk()
        {
            return "~~";
        }

        public Laser Laser;

        /// <summary>
        /// Each animal creates its own Laser, so every AnimalView shows a distinct laser model.
        /// </summary>
        public Animal()
        {
            Laser = new Laser();
        }
    }

    public class Cat : Animal
    {
        public override string Talk()
        {
            return "Miau!";
        }
    }

    public class Dog : Animal
    {
        public override string Talk()
        {
            return "Guau!";
        }
    }

    public class Laser : IModel
    {
        public string Id { get; set; }

        public Color Color;

        public Laser()
        {
            // Integer Random.Range(0, 255) gives 0 to 254, so each channel ranges from 0 to about
            // 0.996 and never reaches 1.
            float r = Random.Range(0, 255) / 255f;
            float g = Random.Range(0, 255) / 255f;
            float b = Random.Range(0, 255) / 255f;

            Color = new Color(r,g,b);
        }
    }

    public class Monkey : Animal
    {
        public override string Talk()
        {
            return "Ihn!";
        }
    }

    public class TestPooledController : MonoBehaviour
    {
        public PooledByTypeController Controller;
        public AnimalsController AnimalsController;
        public LaserController LaserController;

        public GenericPooledController[] GenericControllers;
        public PooledByTypeController[] ByTypeControllers;

        public int AnimalAmount;
        public int CatAmount;
        public int DogAmount;
        public int MonkeyAmount;

        private List<Animal> _animals;

        public string Message = "Extra!";

        /// <summary>
        /// Controllers are initialized here, so DoTest must not run before Start.
        /// </summary>
        private void Start()
        {
            _animals = new List<Animal>();

            LaserController.Initialize();
            AnimalsController.Initialize();

            foreach (GenericPooledController genericPooledController in GenericControllers)
            {
                genericPooledController.Initialize();
            }

            foreach (PooledByTypeController byTypeController in ByTypeControllers)
            {
                byTypeController.Initialize();
            }
        }

        public void DoTest()
        {
            // Freeing first returns the previous run's views to their pools before new ones are
            // requested.
            FreeAllViews();

            _animals.Clear();

            for (int i = 0; i < AnimalAmount; ++i)
            {
                Animal animal = new Animal();
                _animals.Add(animal);

                AnimalView animalView = AnimalsController.Show(animal);
                // Each kind gets its own row with views 2 units apart horizontally: index 3 sits 6
                // units to the right. Cats are 2 units up, dogs 4 up and monkeys 2 down.
                Vector3 pos = transform.position + Vector3.right * (2 * i);
                animalView.GameObject.transform.position = pos;
                animalView.LaserView.transform.position = pos;
            }

            for (int i = 0; i < CatAmount; ++i)
            {
                Cat animal = new Cat();
                _animals.Add(animal);

                // The by-type controller picks the view by the string key. The result is
                // positioned as an AnimalView only when the cast succeeds; otherwise its laser
                // view is left where it is.
                IUpdatableView iUpdatableView = Controller.Show("Cat", animal);
                Vector3 pos = transform.position + Vector3.right * (2 * i) + Vector3.up * 2;

                iUpdatableView.GameObject.transform.position = pos;

                AnimalView animalView = iUpdatableView as AnimalView;
                if(animalView != null)
                {
                    animalView.LaserView.transform.position = pos;
                }
            }

            for (int i = 0; i < DogAmount; ++i)
            {
                Dog animal = new Dog();
                _animals.Add(animal);

                IUpdatableView iUpdatableView = Controller.Show("Dog", animal);
                Vector3 pos = transform.position + Vector3.right * (2 * i) + Vector3.up * 4;

                iUpdatableView.GameObject.transform.position = pos;

                AnimalView animalView = iUpdatableView as AnimalView;
                if (animalView != null)
                {
                    animalView.LaserView.transform.position = pos;
                }
            }

            for (int i = 0; i < MonkeyAmount; ++i)
            {
                Monkey animal = new Monkey();
                _animals.Add(animal);

                IUpdatableView iUpdatableView = Controller.Show("Monkey", animal);
                Vector3 pos = transform.position + Vector3.right * (2 * i) + Vector3.up * -2;

                iUpdatableView.GameObject.transform.position = pos;

                AnimalView animalView = iUpdatableView as AnimalView;
                if(animalView != null)
                {
                    animalView.LaserView.transform.position = pos;
                }
            }
        }

        public void FreeAllViews()
        {
            // Animal views are freed before LaserController.FreeAll; each AnimalView.Clean also
            // hands its laser view back to that controller.
            AnimalsController.FreeAll();
            Controller.FreeAll();
            LaserController.FreeAll();
        }
    }

    public class AnimalView : View<Animal>
    {
        public SpriteRenderer Renderer;
        public TextMesh Text;

        [Zenject.Inject] public LaserController LaserController;

        [Zenject.Inject] private TestMvcInjectedSystem _testMvcInjectedSystem;

        public LaserView LaserView;

        protected override void Show(Animal model)
        {
            // The spoken line and the injected range string are joined directly, e.g.
            // "Miau![3...4]".
            Text.text = model.Talk() + _testMvcInjectedSystem.GenerateString();

            // Keeps the laser view so Clean can free the same one.
            LaserView = LaserController.Show(model.Laser);
        }

        public override void Clean()
        {
            base.Clean();
            LaserController.FreeView(LaserView);
        }
    }

    public class CatView : AnimalView
    {
        public TextMesh ExtraText;

        [Zenject.Inject] public PurrController PurrController;

        protected override void Show(Animal model)
        {
            // Runs the base Show first so the text and laser are set. ExtraText changes only when
            // the model is a Cat and keeps its old text otherwise.
            base.Show(model);
            Cat cat = model as Cat;
            if (cat != null)
            {
                ExtraText.text = PurrController.GeneratePurr();
            }
        }
    }

    public class LaserView : View<Laser>
    {
        public ParticleSystem Particles;

        protected override void Show(Laser model)
        {
            // Applies the model's random color to the particle system.
            Particles.startColor = model.Color;
        }
    }
}
