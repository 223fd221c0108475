/*
 * Serves a GET endpoint at the controller's route that returns five made-up forecasts for the next
 * five days. Each forecast gets a random temperature and a random summary word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace XUpdater.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class WeatherForecastController : ControllerBase
    {
        /// <summary>
        /// Pool of summary words; Get picks one by a random index from 0 to Length - 1.
        /// </summary>
        private static readonly string[] Summaries = new[]
        {
            "Freezing", "Bracing", "Chilly", "Cool", "Mild", "Warm", "Balmy", "Hot", "Sweltering", "Scorching"
        };

        private readonly ILogger<WeatherForecastController> _logger;

        public WeatherForecastController(ILogger<WeatherForecastController> logger)
        {
            _logger = logger;
        }

        [HttpGet]
        public IEnumerable<WeatherForecast> Get()
        {
            // A new generator is created on every request, so each call draws its own sequence.
            var rng = new Random();
            // Range(1, 5) yields offsets 1 to 5, so the dates run from tomorrow to five days
            // ahead. ToArray builds the whole list before it is returned. Next(-20, 55) excludes
            // its upper bound, so temperatures run from -20 to 54.
            return Enumerable.Range(1, 5).Select(index => new WeatherForecast
            {
                Date = DateTime.Now.AddDays(index),
                TemperatureC = rng.Next(-20, 55),
                Summary = Summaries[rng.Next(Summaries.Length)]
            })
            .ToArray();
        }
    }
}
