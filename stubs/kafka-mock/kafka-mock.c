/*
 * Stand-in for a Kafka broker, which cannot be installed here: librdkafka's mock cluster, in its own
 * process. It writes its address (host:port, a random port) to the file given as the first argument
 * and serves until it is stopped. The topics named after it are created with one partition, as a
 * broker's default is, so their messages keep their order; any other topic is created, with the mock
 * cluster's default of several partitions, when it is first used.
 * Usage: kafka-mock ADDRESS_FILE [TOPIC...]
 */
#include <librdkafka/rdkafka.h>
#include <librdkafka/rdkafka_mock.h>
#include <signal.h>
#include <stdio.h>
#include <unistd.h>

static volatile sig_atomic_t running = 1;

static void stop(int signal)
{
    running = 0;
}

int main(int argc, char **argv)
{
    char error[256];
    rd_kafka_t *handle;
    rd_kafka_mock_cluster_t *cluster;
    FILE *file;

    if (argc < 2) {
        fprintf(stderr, "Usage: %s ADDRESS_FILE [TOPIC...]\n", argv[0]);
        return 2;
    }
    handle = rd_kafka_new(RD_KAFKA_PRODUCER, rd_kafka_conf_new(), error, sizeof error);
    if (!handle || !(cluster = rd_kafka_mock_cluster_new(handle, 1))) {
        fprintf(stderr, "kafka-mock: %s\n", handle ? "no mock cluster" : error);
        return 1;
    }
    for (int i = 2; i < argc; i++)
        rd_kafka_mock_topic_create(cluster, argv[i], 1, 1);
    file = fopen(argv[1], "w");
    if (!file) {
        perror(argv[1]);
        return 1;
    }
    fprintf(file, "%s\n", rd_kafka_mock_cluster_bootstraps(cluster));
    fclose(file);
    printf("%s\n", rd_kafka_mock_cluster_bootstraps(cluster));
    fflush(stdout);

    signal(SIGINT, stop);
    signal(SIGTERM, stop);
    while (running)
        pause();
    rd_kafka_mock_cluster_destroy(cluster);
    rd_kafka_destroy(handle);
    return 0;
}
