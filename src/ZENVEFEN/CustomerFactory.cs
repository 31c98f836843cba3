/*
 * Creates customers on new GameObjects and assembles them, either as random customers from the
 * customer database or as the fixed race car driver. Awake registers the instance as
 * Settings.customerFactory. Random picks go through a static RandomPool sized to the database's
 * customer count, which is rebuilt on first use and whenever it reports empty, and which every
 * factory instance shares.
 */
using UnityEngine;

namespace ZENVEFEN
{
    public class CustomerFactory:MonoBehaviour
    {
        //should be used to pick customers randomly, without picking same one twice, until we run out of pool
        private static RandomPool customerRandomPool = null;

        void Awake() { Settings.customerFactory = this; }
        
        public Customer CreateRandomCustomerFromDatabase()
        {
            if (customerRandomPool == null || customerRandomPool.IsEmpty())
            {
                // The customer count is read only at this point, when the pool is rebuilt.
                customerRandomPool = new RandomPool(Database.customerDatabase.GetNrofCustomers());
            }
            
            GameObject go = new GameObject("Customer");
            Customer customerScript = go.AddComponent<Customer>();
            
            CustomerData data = Database.customerDatabase.GetCustomerData(customerRandomPool.GetRandomNumber());

            Debug.Log("Loading customer: " + data.name);

            customerScript.AssembleCustomer(data);

            return customerScript;
        }

        /// <summary>
        /// Creates the race car driver.
        /// </summary>
        public Customer CreateRaceCarDriver()
        {
            
            GameObject go = new GameObject("Customer");
            Customer customerScript = go.AddComponent<Customer>();

            Debug.Log("Loading race car driver");

            customerScript.AssembleRaceCharacter();

            return customerScript;
        }
    }
}
